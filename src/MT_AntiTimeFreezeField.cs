/// <summary>
/// Sets up a message trigger about a field that blocks drawing time-freeze paths: it assigns its
/// SimpleSaveType, then a localized title and one localized message.
/// </summary>
public class MT_AntiTimeFreezeField : MessageTrigger
{
	public override void Initialize ()
	{
		this.simpleSaveType = SimpleSaveType.AntiTimeFreezeField;
		this.title = StringDatabase.me.GetLocalizedText (StringType.AntiTimeFreeze_Title, "Time Freeze Suppressor");
		
		string message1 = StringDatabase.me.GetLocalizedText (StringType.AntiTimeFreeze_Text_1, "This force field seems to suppress your time freeze adapter.\n\nYou can not draw a path through it.");
		
		this.messages.Add (message1);
	}
}
