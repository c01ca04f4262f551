// Stand-in for the car physics library: only the members the scripts use, with no physics behind them.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
    public Skidmarks skidmarks;
}

public class Skidmarks : MonoBehaviour { }

public class EnergyBar : MonoBehaviour { }

public class DashBoard : MonoBehaviour
{
    public GameObject bar;
}

public class Drivetrain : MonoBehaviour
{
    public enum Transmissions { RWD, FWD, AWD }

    public bool automatic = true;
    public Transmissions transmission;

    public void SetTransmission(Transmissions transmission) { this.transmission = transmission; }
}

public class CarController : MonoBehaviour
{
    public bool ABS;
    public bool TCS;
    public bool ESP;
}

public class AxisCarController : CarController
{
    public bool aimScreen = true;
}

public class CarDamage : MonoBehaviour
{
    public bool repair;
}
