/*
 * Points the attached lightning bolt from the first given object to the second.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;

public class Connection : MonoBehaviour
{
	public LightningBoltScript lightning;

	public void Initialize(GameObject _startObject, GameObject _endObject){
		lightning.StartObject = _startObject;
		lightning.EndObject = _endObject;
	}
}
