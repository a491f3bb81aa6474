/// <summary>
/// Sets up a message trigger about force fields: it assigns its SimpleSaveType, then fetches a
/// localized title and one localized message, each with English default text.
/// </summary>
public class MT_ForceField : MessageTrigger
{
	public override void Initialize ()
	{
		this.simpleSaveType = SimpleSaveType.ForceField;
		this.title = StringDatabase.me.GetLocalizedText (StringType.ForceField_Title, "Force Fields");
		
		string message1 = StringDatabase.me.GetLocalizedText (StringType.ForceField_Text_1, "Force fields interact with many objects and make them move in a certain way.\n\nThey also suppress your movement while the time is frozen.");
		
		this.messages.Add (message1);
	}
}
