/// <summary>
/// Sets up the closing message trigger with its SimpleSaveType, title and one message. SV.catName
/// is joined into the English default text when Initialize runs, so a later name change doesn't
/// reach it.
/// </summary>
public class MT_EndGame : MessageTrigger
{
	public override void Initialize ()
	{
		this.simpleSaveType = SimpleSaveType.EndGameMessage;
		this.title = StringDatabase.me.GetLocalizedText (StringType.EndGame_Title, "The End");
		
		string message1 = StringDatabase.me.GetLocalizedText (StringType.EndGame_Text_1, "You find a a small oil puddle on the floor.\nThis must be where they kept " + SV.catName + ".\n\nBut there is nothing here, except for a small hole in the wall.\nIt's time to go home and see whether " + SV.catName + " has already returned.");
		
		this.messages.Add (message1);
	}
}
