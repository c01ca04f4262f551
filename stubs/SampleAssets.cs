// Stand-in for the engine's sample vehicle assets: the AI car control keeps the target it is sent after.
using UnityEngine;

namespace UnitySampleAssets.Vehicles.Car
{
    public class CarAIControl : MonoBehaviour
    {
        public Transform target;

        public void SetTarget(Transform target) { this.target = target; }
    }
}
