/*
 * Points the attached lightning bolt from the first given object to the second.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;

public class Connection : MonoBehaviour
{
	public LightningBoltScript lightning;

	public void Initialize(GameObject _go1, GameObject _go2){
		lightning.StartObject = _go1;
		lightning.EndObject = _go2;
	}
}
