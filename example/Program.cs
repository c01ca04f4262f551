// The host's part, which the engine does in the game: it builds the scenes the scripts name, with their public
// fields filled as the editor would, and runs a frame for each line of standard input.
using UnityEngine;
using UnitySampleAssets.Vehicles.Car;

public static class Program
{
    public static readonly string[] Scenes = { "Menu", "Store", "Level 1", "Level 2", "Level 3" };

    public static void Main(string[] args)
    {
        Engine.scenes = Scenes;
        Engine.build = Build;
        Engine.Load(args.Length > 0 ? string.Join(" ", args) : "Menu");
        string line;
        while (!Engine.quit && (line = System.Console.ReadLine()) != null)
        {
            Step(line);
        }
    }

    // A line is a key, a button, or one of the host's events (ShowRewardedAd, LoadScene <name>, Crash), then the frame.
    public static void Step(string line)
    {
        Ads ads = Object.FindObjectOfType<Ads>();
        if (line == "ShowRewardedAd")
        {
            Engine.Send(ads, "ShowRewardedAd");
        }
        else if (line.StartsWith("LoadScene "))
        {
            Engine.Send(ads, "LoadScene", line.Substring("LoadScene ".Length));
        }
        else if (line == "Crash")
        {
            CarDynamics car = Object.FindObjectOfType<CarDynamics>();
            InstantDeathCollider trigger = Object.FindObjectOfType<InstantDeathCollider>();
            if (car && trigger) Engine.Send(trigger, "OnTriggerEnter", car.GetComponent<Collider>());
        }
        Engine.Frame(line);
    }

    public static void Build(string scene)
    {
        Ads ads = new GameObject("Ads").AddComponent<Ads>();
        new GameObject("DBManager").AddComponent<SIS.DBManager>();
        if (scene == "Menu" || scene == "Store") return;

        for (int i = 1; i <= 40; i++)
        {
            GameObject car = new GameObject("v" + i);
            if (i <= 3) car.transform.parent = new GameObject("v" + i + " parent").transform;
            car.AddComponent<CarDynamics>();
            car.AddComponent<Drivetrain>();
            car.AddComponent<AxisCarController>();
            car.AddComponent<CarDamage>();
            car.AddComponent<BoxCollider>();
            GameObject dashBoard = new GameObject("DashBoard");
            dashBoard.transform.parent = car.transform;
            dashBoard.AddComponent<DashBoard>();
            typeof(Ads).GetField("v" + i).SetValue(ads, car);
        }

        GameObject police = new GameObject("Police Car");
        police.tag = "PoliceCar";
        police.AddComponent<CarAIControl>();
        ads.trafficManagerControl = new GameObject("Traffic Manager");
        ads.trafficManagerControl.SetActive(false);
        new GameObject("Skidmarks").AddComponent<Skidmarks>();
        new GameObject("EnergyBar").AddComponent<EnergyBar>();
        new GameObject("QuestManager").AddComponent<QuestManagerC>();

        ActivateMirrors mirrors = new GameObject("Mirrors").AddComponent<ActivateMirrors>();
        mirrors.lf = new GameObject("Left Mirror");
        mirrors.rt = new GameObject("Right Mirror");
        GameObject mirrorCamera = new GameObject("Mirror Camera");
        mirrorCamera.AddComponent<CamRender>().MLeft = mirrorCamera.AddComponent<Camera>();

        // Added as the editor adds it, which sends Reset.
        Engine.Send(new GameObject("Death Trigger").AddComponent<InstantDeathCollider>(), "Reset");
    }
}
