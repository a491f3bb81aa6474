/// <summary>
/// Sets up a message trigger that explains linked enemy formations: it assigns its SimpleSaveType,
/// then a localized title and one message, with English passed as default text.
/// </summary>
public class MT_EnemyFormations : MessageTrigger
{
	public override void Initialize ()
	{
		this.simpleSaveType = SimpleSaveType.EnemyFormation;
		this.title = StringDatabase.me.GetLocalizedText (StringType.EnemyFormations_Title, "Enemy Formations");
		
		string message1 = StringDatabase.me.GetLocalizedText (StringType.EnemyFormations_Text_1, "Some enemies appear in special formations and are connected with each other.\n\nTo defeat them, you need to destroy them all at once.");
		
		this.messages.Add (message1);
	}
}
