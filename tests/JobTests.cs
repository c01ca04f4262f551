/*
 * Drives the example game through its host with xUnit tests and checks what it writes and how its
 * scenes end up. Each test swaps standard output for a buffer, clears the static store, then calls
 * Start to load a scene through Program.Build and Frames to push input lines through Program.Step,
 * one frame per line. Engine, DBManager, CFInput.ctrl and the ad stubs are static, so their state
 * outlives scenes and tests; the constructor resets the store and ad values, and tests that change
 * the culture or write a language file undo that in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SIS;
using UnitySampleAssets.Vehicles.Car;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The run's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable
{
    /// <summary>
    /// Four blank frames for a pending async load: each frame adds 0.25 to its progress, and Engine
    /// switches scenes at the end of the frame where it reaches 1.
    /// </summary>
    private static readonly string[] Loading = { "", "", "", "" };
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    /// <summary>
    /// xUnit builds a fresh instance for each test, so this setup runs before every test.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(output);
        DBManager.Clear();
        // The ad counter is static on Ads and would otherwise carry over from earlier tests.
        Ads.adCount = 0;
        // Tests set this to false to make isReady fail, so it is set back here.
        Advertisement.isSupported = true;
    }

    /// <summary>
    /// Puts the real console back so later output is not caught by a finished test's buffer.
    /// </summary>
    public void Dispose() { Console.SetOut(console); }

    // Loads the scene as the example does, with an editor's change to it if given; returns the lines written.
    private List<string> Start(string scene, Action<Ads> change = null)
    {
        Engine.scenes = Program.Scenes;
        Engine.quit = false;
        // The change runs after the host builds the scene but before Load sends Awake, so it acts
        // like a value set in the editor. Find<Ads> works here because Ads is the first object
        // built and starts active.
        Engine.build = s => { Program.Build(s); change?.Invoke(Find<Ads>()); };
        return Frames(() => Engine.Load(scene));
    }

    // Runs a frame for each line of input, as the example does; returns the lines written.
    private List<string> Frames(params string[] input) { return Frames(() => { foreach (string line in input) Program.Step(line); }); }

    private List<string> Frames(Action run)
    {
        // Empties the buffer so only the lines written during this run are returned.
        output.GetStringBuilder().Clear();
        run();
        // Blank lines are dropped, so a frame that writes nothing adds nothing to the list.
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    private static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>
    /// Reads the scene list directly, so inactive objects such as a hidden Police Car are found
    /// too; Find skips them. First throws if no object has the name.
    /// </summary>
    private static GameObject Named(string name) { return Engine.objects.First(o => o.name == name); }

    /// <summary>
    /// After the car choice only the chosen car is active, so this is the car in play.
    /// </summary>
    private static GameObject Car() { return Find<CarDynamics>().gameObject; }

    [Fact]
    public void CarChoice_HighestSelectedVehicleWinsAndIsSetUp()
    {
        DBManager.SetSelected("vehicle5");
        DBManager.SetSelected("vehicle12");
        Start("Level 1", ads =>
        {
            ads.v12.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.AWD;
            ads.v12.GetComponent<CarController>().ABS = true;
            ads.v12.GetComponent<CarController>().TCS = true;
            ads.v12.GetComponent<CarController>().ESP = true;
        });
        Ads chosen = Find<Ads>();

        // Only one car stays active: vehicle12 outranks vehicle5 among the selections, and every
        // other car, v1 with its parent included, is switched off.
        Assert.Equal(new[] { chosen.v12 }, Engine.objects.Where(o => o.GetComponent<CarDynamics>() != null && o.activeInHierarchy));
        Assert.False(Named("v1 parent").activeSelf);
        Assert.False(Named("Police Car").activeSelf);
        Assert.Same(Find<Skidmarks>(), chosen.v12.GetComponent<CarDynamics>().skidmarks);
        Assert.Same(Find<EnergyBar>().gameObject, chosen.v12.GetComponentInChildren<DashBoard>().bar);
        Assert.Same(chosen.v12, Find<QuestManagerC>().Player);
        // The values set in the change are overwritten at setup: with nothing selected, drive goes
        // back to RWD and the three aids to off.
        Assert.Equal(Drivetrain.Transmissions.RWD, chosen.v12.GetComponent<Drivetrain>().transmission);
        CarController controller = chosen.v12.GetComponent<CarController>();
        Assert.False(controller.ABS || controller.TCS || controller.ESP);
    }

    [Fact]
    public void CarChoice_FallsBackToV1WithItsParent_ThenToTheCarTag()
    {
        Start("Level 1");
        Assert.Same(Find<Ads>().v1, Car());
        Assert.True(Named("v1 parent").activeSelf);

        DBManager.SetSelected("vehicle35");
        // A selected vehicle whose field is empty falls back to v1 rather than leaving no car.
        Start("Level 1", ads => ads.v35 = null);
        Assert.True(Find<Ads>().v1.activeInHierarchy);
        Assert.Same(Find<Ads>().v1, Find<QuestManagerC>().Player);

        GameObject tagged = null;
        // With v1 empty too, the scene is expected to log that and take the object tagged Car,
        // then wire it up as it would a chosen car.
        List<string> lines = Start("Level 1", ads => { tagged = ads.v7; tagged.tag = "Car"; ads.v1 = null; });
        Assert.Contains("V1 NULL - Proceeding", lines);
        Assert.Same(tagged, Find<QuestManagerC>().Player);
        Assert.Same(Find<Skidmarks>(), tagged.GetComponent<CarDynamics>().skidmarks);
        Assert.Same(Find<EnergyBar>().gameObject, tagged.GetComponentInChildren<DashBoard>().bar);
    }

    [Fact]
    public void Language_SystemLanguageWithAFile_ElseEnglish()
    {
        string french = Path.Combine(AppContext.BaseDirectory, "Languages", "fr.txt");
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // Writes the file LanguageManager looks for, so the French system language counts as
            // having texts.
            File.WriteAllText(french, "Cars.ABSON=ABS activé\n");
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Start("Level 1");
            Assert.Contains("ABS activé", Frames("ABS"));

            // No file is written for German, so the English text is expected.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Start("Level 1");
            Assert.Contains("ABS on", Frames("ABS"));
        }
        finally
        {
            // Deleted and restored even on failure, so later tests see the old language and no
            // stray file.
            File.Delete(french);
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void RateTip_OneOfFourAtSceneStart()
    {
        string[] tips =
        {
            "Enjoying the game? Rate us!", "Like driving here? Leave us a rating!",
            "Rate us to get more cars!", "Tell us what you think: rate the game!",
        };
        // Intersect removes duplicates, so Single means exactly one of the four tips was written
        // at scene start.
        Assert.Single(Start("Menu").Intersect(tips));
    }

    [Fact]
    public void Interstitial_ShownWhenTheStoreOpensOnly()
    {
        // A driving scene shows no interstitial; only the store does, checked on the next line.
        Assert.DoesNotContain("Unity ad: interstitial shown", Start("Level 1"));
        Assert.Contains("Unity ad: interstitial shown", Start("Store"));
    }

    [Fact]
    public void Interstitial_NoAdsPurchases_AmazonAndNotReadyGoToChartboost_NoDBManagerShowsAnyway()
    {
        const string chartboost = "Chartboost: interstitial shown at Default";
        // The Amazon flag sends the interstitial to Chartboost even though the Unity service is
        // ready.
        Assert.Contains(chartboost, Start("Store", ads => ads.AmazonMarketAds = true));
        // Turning support off makes isReady false, which is also expected to route the
        // interstitial to Chartboost.
        Advertisement.isSupported = false;
        Assert.Contains(chartboost, Start("Store"));
        Advertisement.isSupported = true;

        // Either no-ads purchase blocks the interstitial; this one also logs a message.
        DBManager.SetPurchased("no_ads_cars");
        List<string> lines = Start("Store");
        Assert.Contains("No ads", lines);
        Assert.DoesNotContain("Unity ad: interstitial shown", lines);

        DBManager.Clear();
        DBManager.SetPurchased("no_ads");
        Assert.DoesNotContain("Unity ad: interstitial shown", Start("Store"));
        // Deactivating the store's object makes GetInstance return null, as FindObjectOfType skips
        // inactive objects; the ad is then shown anyway.
        lines = Start("Store", ads => Find<DBManager>().gameObject.SetActive(false));
        Assert.Contains("Unity ad: interstitial shown", lines);
        Assert.Contains("No DBManager", lines);
    }

    [Fact]
    public void Fuel_EachDrivingSceneStartSpendsOne_AReloadToo()
    {
        Start("Store");
        Frames("");
        Assert.Equal(0, DBManager.GetFunds("fuel"));
        Start("Level 1");
        // Start runs on the first frame after a load, not in Load, so the trailing blank frame
        // lets the reloaded scene spend its fuel: one for the first start and one for the reload
        // gives -2.
        Frames(new[] { "", "R" }.Concat(Loading).Append("").ToArray());
        Assert.Equal(-2, DBManager.GetFunds("fuel"));
    }

    [Fact]
    public void Navigation_EscapeQRateUsAndR()
    {
        Start("Level 1");
        Frames(new[] { "Escape" }.Concat(Loading).ToArray());
        Assert.Equal("Menu", Engine.scene);
        // Escape in the menu quits instead of loading a scene, which sets Engine.quit and stops
        // the host loop.
        Assert.Contains("Quit", Frames("Escape"));
        Assert.True(Engine.quit);

        Start("Level 1");
        Frames(new[] { "Q" }.Concat(Loading).ToArray());
        Assert.Equal("Store", Engine.scene);

        Start("Menu");
        Frames(new[] { "RateUs" }.Concat(Loading).ToArray());
        Assert.Equal("Store", Engine.scene);

        Start("Level 1");
        Assert.Contains("Scene loaded: Level 1", Frames(new[] { "R" }.Concat(Loading).ToArray()));
    }

    [Fact]
    public void StoreSelections_AppliedOnTheFirstFrame_EachMessageOnce()
    {
        // Every store option at once; fwd and awd are both selected and the expected drive is AWD.
        foreach (string id in new[] { "cop_mode", "traffic", "tilt", "mt", "abs", "tcs", "esp", "awd", "fwd" })
        {
            DBManager.SetSelected(id);
        }
        Start("Level 1");
        // Two frames, so a selection applied again on the second frame would show up as a repeated
        // message.
        List<string> lines = Frames("", "");

        GameObject car = Car();
        Assert.True(Named("Police Car").activeSelf);
        Assert.Same(car.transform, Named("Police Car").GetComponent<CarAIControl>().target);
        Assert.True(Find<Ads>().trafficManagerControl.activeSelf);
        Assert.False(car.GetComponent<AxisCarController>().aimScreen);
        Assert.False(car.GetComponent<Drivetrain>().automatic);
        Assert.True(car.GetComponent<CarController>().ABS && car.GetComponent<CarController>().TCS && car.GetComponent<CarController>().ESP);
        Assert.Equal(Drivetrain.Transmissions.AWD, car.GetComponent<Drivetrain>().transmission);
        string[] messages =
        {
            "Cop mode on: the police are after you!", "Traffic on", "Tilt steering", "Manual transmission",
            "ABS on", "TCS on", "ESP on", "All-wheel drive",
        };
        // Lines starting with loading are left out so only the selection messages are compared, in
        // order.
        Assert.Equal(messages, lines.Where(l => !l.StartsWith("loading")));
    }

    [Fact]
    public void StoreSelections_FwdWheelAndNone_AndAButtonChangeStays()
    {
        DBManager.SetSelected("fwd");
        DBManager.SetSelected("wheel");
        Start("Level 1");
        Frames("");
        Assert.Equal(Drivetrain.Transmissions.FWD, Car().GetComponent<Drivetrain>().transmission);
        // CFInput.ctrl is static and outlives scenes, so the second part below checks that a scene
        // with nothing selected puts the wheel off and the zones back.
        Assert.True(CFInput.ctrl.GetStick("Walk").Enabled());
        Assert.False(CFInput.ctrl.GetZone("LEFT").shown || CFInput.ctrl.GetZone("RIGHT").shown);

        DBManager.Clear();
        Start("Level 1");
        Frames("");
        Assert.False(CFInput.ctrl.GetStick("Walk").Enabled());
        Assert.True(CFInput.ctrl.GetZone("LEFT").shown && CFInput.ctrl.GetZone("RIGHT").shown);

        DBManager.SetSelected("cop_mode");
        DBManager.SetPurchased("cop_mode");
        Start("Level 1");
        Frames("");
        Assert.Contains("Cop mode off", Frames("PoliceMode"));
        Assert.False(Named("Police Car").activeSelf);
        // A later frame writes nothing and keeps the police car off, so the selection is not
        // applied again after the first frame.
        Assert.Empty(Frames(""));
        Assert.False(Named("Police Car").activeSelf);
    }

    [Fact]
    public void PoliceMode_UnlockMessageUnpaid_TogglesThePoliceCarPaid()
    {
        Start("Level 1");
        // Without the purchase the button only shows the unlock hint and leaves the police car
        // off.
        Assert.Contains("Use Miles to Unlock Cop Mode in Garage Upgrades!", Frames("PoliceMode"));
        Assert.False(Named("Police Car").activeSelf);

        DBManager.SetPurchased("cop_mode");
        Assert.Contains("Cop mode on: the police are after you!", Frames("PoliceMode"));
        Assert.True(Named("Police Car").activeSelf);
        // Switching cop mode on points the police car's AI at the player's car.
        Assert.Same(Car().transform, Named("Police Car").GetComponent<CarAIControl>().target);
        Assert.Contains("Cop mode off", Frames("PoliceMode"));
        Assert.False(Named("Police Car").activeSelf);
    }

    [Fact]
    public void WheelOn_TogglesTheWheelAgainstTheZones()
    {
        Start("Menu");
        // Starts from whatever state earlier tests left in the static controller; two presses
        // check both directions.
        bool wheel = CFInput.ctrl.GetStick("Walk").Enabled();
        for (int press = 0; press < 2; press++)
        {
            Frames("WheelOn");
            wheel = !wheel;
            Assert.Equal(wheel, CFInput.ctrl.GetStick("Walk").Enabled());
            Assert.Equal(wheel, CFInput.ctrl.GetStick("Walk").shown);
            Assert.Equal(!wheel, CFInput.ctrl.GetZone("LEFT").shown);
            Assert.Equal(!wheel, CFInput.ctrl.GetZone("RIGHT").shown);
        }
    }

    [Fact]
    public void Flip_UnlockMessageUnpaid_UprightAndRepairPaid()
    {
        Start("Level 1");
        GameObject car = Car();
        // Any rotation other than identity works; the paid flip must reset it to identity.
        Quaternion tipped = new Quaternion(1, 0, 0, 0);
        car.transform.rotation = tipped;
        Assert.Contains("Use Miles to Unlock Repair Mode in Garage Upgrades!", Frames("Flip"));
        Assert.Equal(tipped, car.transform.rotation);
        Assert.False(car.GetComponent<CarDamage>().repair);

        DBManager.SetPurchased("repair");
        // The paid flip writes only the button's own name.
        Assert.Equal(new[] { "Flip" }, Frames("Flip"));
        Assert.Equal(Quaternion.identity, car.transform.rotation);
        Assert.True(car.GetComponent<CarDamage>().repair);
    }

    [Fact]
    public void DeleteKey_UnlockMessageUnpaid_TogglesTrafficPaid()
    {
        Start("Level 1");
        GameObject traffic = Find<Ads>().trafficManagerControl;
        Assert.Contains("Use Miles to Unlock Traffic Mode in Garage Upgrades!", Frames("Delete"));
        Assert.False(traffic.activeSelf);

        DBManager.SetPurchased("traffic");
        Assert.Contains("Traffic on", Frames("Delete"));
        Assert.True(traffic.activeSelf);
        Assert.Contains("Traffic off", Frames("Delete"));
        Assert.False(traffic.activeSelf);
    }

    [Fact]
    public void ManualGear_TogglesAutomatic()
    {
        Start("Level 1");
        Assert.Equal(new[] { "Manual transmission" }, Frames("ManualGear"));
        Assert.False(Car().GetComponent<Drivetrain>().automatic);
        Assert.Equal(new[] { "Automatic transmission" }, Frames("ManualGear"));
        Assert.True(Car().GetComponent<Drivetrain>().automatic);
    }

    [Fact]
    public void DollarKey_TogglesScreenAndTiltSteering()
    {
        Start("Level 1");
        Assert.Equal(new[] { "Tilt steering" }, Frames("Dollar"));
        Assert.False(Car().GetComponent<AxisCarController>().aimScreen);
        Assert.Equal(new[] { "Screen steering" }, Frames("Dollar"));
        Assert.True(Car().GetComponent<AxisCarController>().aimScreen);
    }

    [Fact]
    public void AbsTcsEsp_EachButtonTogglesItsAid()
    {
        Start("Level 1");
        CarController car = Car().GetComponent<CarController>();
        Assert.Equal(new[] { "ABS on", "TCS on", "ESP on" }, Frames("ABS", "TCS", "ESP"));
        Assert.True(car.ABS && car.TCS && car.ESP);
        Assert.Equal(new[] { "ABS off", "TCS off", "ESP off" }, Frames("ABS", "TCS", "ESP"));
        Assert.False(car.ABS || car.TCS || car.ESP);
    }

    [Fact]
    public void AmpersandKey_CyclesAwdRwdFwdAwd()
    {
        // Each entry is the selection before the scene starts, the drive expected after one
        // Ampersand press and its message. Drivetrain starts at RWD, so the empty selection gives
        // RWD to FWD, awd gives AWD to RWD, and fwd gives FWD to AWD.
        var cycle = new[]
        {
            ("awd", Drivetrain.Transmissions.RWD, "Rear-wheel drive"),
            (null, Drivetrain.Transmissions.FWD, "Front-wheel drive"),
            ("fwd", Drivetrain.Transmissions.AWD, "All-wheel drive"),
        };
        foreach (var (selected, next, message) in cycle)
        {
            DBManager.Clear();
            if (selected != null) DBManager.SetSelected(selected);
            Start("Level 1");
            // One frame first, so the store selection is applied before the key is pressed.
            Frames("");
            Assert.Equal(new[] { message }, Frames("Ampersand"));
            Assert.Equal(next, Car().GetComponent<Drivetrain>().transmission);
        }
    }

    [Fact]
    public void RewardedAd_FinishedViewPays100Coins()
    {
        Start("Menu");
        // The ad stub reports Finished at once, which is expected to add 100 coins.
        Assert.Contains("Unity ad: rewardedVideoZone video shown", Frames("ShowRewardedAd"));
        Assert.Equal(100, DBManager.GetFunds("coins"));
    }

    [Fact]
    public void RewardedAd_NoVideoReady_NoDBManagerDropsTheReward()
    {
        Advertisement.isSupported = false;
        Start("Menu");
        Assert.Contains("No video available right now, try again later!", Frames("ShowRewardedAd"));
        Advertisement.isSupported = true;

        // The video still shows, but with the store object inactive no coins are added.
        Start("Menu", ads => Find<DBManager>().gameObject.SetActive(false));
        Frames("ShowRewardedAd");
        Assert.Equal(0, DBManager.GetFunds("coins"));
    }

    [Fact]
    public void LoadScene_Level2AfterTenRewardedAds()
    {
        Start("Menu");
        Assert.Contains("You need 1000 coins to unlock this region!", Frames("LoadScene Level 2"));
        // Ten rewarded ads at 100 coins each give 1000, exactly the Level 2 gate.
        Frames(Enumerable.Repeat("ShowRewardedAd", 10).Append("LoadScene Level 2").Concat(Loading).ToArray());
        Assert.Equal("Level 2", Engine.scene);
    }

    [Fact]
    public void LoadScene_CoinGatesJustUnderAndAt_OneLoadAtATime()
    {
        var gates = new[] { ("Level 2", 1000, "You need 1000 coins to unlock this region!"), ("Level 3", 1500, "You need 1500 coins to unlock this region!") };
        foreach (var (level, coins, locked) in gates)
        {
            DBManager.Clear();
            // Funds one short of the gate: 999 for Level 2 and 1499 for Level 3 must be refused.
            DBManager.IncreaseFunds("coins", coins - 1);
            Start("Menu");
            Assert.Contains(locked, Frames(new[] { "LoadScene " + level }.Concat(Loading).ToArray()));
            Assert.Equal("Menu", Engine.scene);
            DBManager.IncreaseFunds("coins", 1);
            Frames(new[] { "LoadScene " + level }.Concat(Loading).ToArray());
            Assert.Equal(level, Engine.scene);
            // Entering a region checks coins but does not spend them.
            Assert.Equal(coins, DBManager.GetFunds("coins"));
        }

        Start("Menu");
        // The second request comes while the first load is still running and is ignored, so the
        // store loads.
        Frames(new[] { "LoadScene Store", "LoadScene Level 1" }.Concat(Loading).ToArray());
        Assert.Equal("Store", Engine.scene);
    }

    [Fact]
    public void LoadingOverlay_PercentAndWaitWhileALoadRuns()
    {
        Start("Menu");
        // Without a load in progress the overlay writes nothing.
        Assert.Empty(Frames(""));
        List<string> lines = Frames("LoadScene Store", "", "");
        // Progress is read before Engine adds 0.25 at the end of each frame: the request frame
        // shows 0%, the next 25%, the third 50%.
        Assert.Equal(new[] { "0%", "Loading, please wait...", "25%", "Loading, please wait...", "50%", "Loading, please wait..." },
            lines.Where(l => !l.StartsWith("loading progress")));
    }

    [Fact]
    public void Mirrors_DisableMirrorsHidesBoth_TheNextPressShowsThem()
    {
        Start("Level 1");
        ActivateMirrors mirrors = Find<ActivateMirrors>();
        Frames("DisableMirrors");
        Assert.False(mirrors.lf.activeSelf || mirrors.rt.activeSelf);
        Frames("DisableMirrors");
        Assert.True(mirrors.lf.activeSelf && mirrors.rt.activeSelf);
    }

    [Fact]
    public void MirrorCamera_RenderedEveryFrame()
    {
        Start("Level 1");
        Frames("", "", "");
        // Start only sends Awake, so all three renders come from the three frames.
        Assert.Equal(3, Find<CamRender>().MLeft.renders);
    }

    [Fact]
    public void DeathTrigger_ACarReloadsTheScene_AnythingElseDoesNot()
    {
        Start("Level 2");
        InstantDeathCollider trigger = Find<InstantDeathCollider>();
        // The trigger's own collider belongs to no car, so the frame after it must not reload.
        Engine.Send(trigger, "OnTriggerEnter", trigger.GetComponent<Collider>());
        Assert.DoesNotContain("Scene loaded: Level 2", Frames(""));
        // Crash sends the car's collider to the trigger, which reloads the current scene.
        Assert.Contains("Scene loaded: Level 2", Frames("Crash"));
    }

    [Fact]
    public void DeathTriggerReset_AddsATriggerBoxOnlyWhenThereIsNoCollider()
    {
        Start("Level 1");
        Collider box = Find<InstantDeathCollider>().GetComponent<Collider>();
        // Program.Build sends Reset as the editor would; with no collider present a trigger box is
        // added.
        Assert.True(box is BoxCollider && box.isTrigger);

        GameObject wall = new GameObject("Wall");
        Collider existing = wall.AddComponent<BoxCollider>();
        Engine.Send(wall.AddComponent<InstantDeathCollider>(), "Reset");
        // The wall already has a collider, so Reset adds none and leaves it as a solid box.
        Assert.Equal(new[] { existing }, wall.components.OfType<Collider>());
        Assert.False(existing.isTrigger);
    }
}
