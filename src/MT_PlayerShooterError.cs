/// <summary>
/// Sets up a message trigger that suggests Low Quality Mode when low frame rates misfire
/// projectiles. Unlike its sibling triggers it assigns no SimpleSaveType; the English text is
/// prepared first, then localized.
/// </summary>
public class MT_PlayerShooterError : MessageTrigger
{
	public override void Initialize ()
	{
		this.title = StringDatabase.me.GetLocalizedText (StringType.ShooterError_Title, "Performance Problems");
		string message1 = "It seems that many of your projectiles are incorrectly being fired into the lower left corner of the screen.\n\nThe reason for this can be a low frame rate.\n\nPlease try activating the Low Quality Mode in the Options.";
		message1 = StringDatabase.me.GetLocalizedText (StringType.ShooterError_Text, message1);
		
		this.messages.Add (message1);
	}
}
