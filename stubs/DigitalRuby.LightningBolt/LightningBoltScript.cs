// Stand-in for the DigitalRuby LightningBolt asset: a bolt drawn between two objects (nothing is drawn here).
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;
    }
}
