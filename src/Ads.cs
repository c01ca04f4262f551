/*
 * Sets up each scene and handles input for a driving game. In gameplay scenes, Awake picks the
 * player's car from the store selection, hides the other vehicle slots and the police car, and
 * resets the car's driving assists. Update then applies the stored selections once and reacts to
 * toggle buttons and keys. Entering the Store scene triggers an interstitial ad unless an
 * ad-removal product was bought. LoadScene checks the coin balance for region levels and loads
 * asynchronously while OnGUI draws the progress. Awake must run before Update, because Update uses
 * the activeCar and policeCar that Awake found without null checks.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using ChartboostSDK;
using System;
using SmartLocalization;

public class Ads : MonoBehaviour
{
 
    private bool notimelimit = false;

    #region Vehicles
    /// <summary>
    /// Root of the traffic system: switched on in the first frame when traffic is selected, and
    /// toggled by the Delete key when traffic is purchased.
    /// </summary>
    public GameObject trafficManagerControl;
    /// <summary>
    /// Whether v1 is assigned also decides the path Awake takes. With v1 set, the selection slots
    /// are used and v1 through v30 are deactivated without null checks, so all of them must be
    /// assigned. With v1 empty, the scene's Car-tagged object is used instead.
    /// </summary>
    public GameObject v1;
    public GameObject v2;
    public GameObject v3;
    public GameObject v4;
    public GameObject v5;
    public GameObject v6;
    public GameObject v7;
    public GameObject v8;
    public GameObject v9;
    public GameObject v10;
    public GameObject v11;
    public GameObject v12;
    public GameObject v13;
    public GameObject v14;
    public GameObject v15;
    public GameObject v16;
    public GameObject v17;
    public GameObject v18;
    public GameObject v19;
    public GameObject v20;
    public GameObject v21;
    public GameObject v22;
    public GameObject v23;
    public GameObject v24;

    /// <summary>
    /// Slots v31 to v40 may be left empty; Awake checks them for null before deactivating them.
    /// </summary>
    public GameObject v25;
    public GameObject v26;
    public GameObject v27;
    public GameObject v28;
    public GameObject v29;
    public GameObject v30;
    public GameObject v31;
    public GameObject v32;
    public GameObject v33;
    public GameObject v34;
    public GameObject v35;
    public GameObject v36;
    public GameObject v37;
    public GameObject v38;
    public GameObject v39;
    public GameObject v40;

    #endregion
    /// <summary>
    /// Found in Awake, which gives it the chosen car as its Player.
    /// </summary>
    private QuestManagerC Manager;
    /// <summary>
    /// Chosen in Awake and used by Update without null checks, so in gameplay scenes it must
    /// resolve to a car that carries Drivetrain, CarController and AxisCarController for the
    /// toggles to work.
    /// </summary>
    private GameObject activeCar;
    /// <summary>
    /// Police car that chases the player; it is kept off until cop mode is selected or toggled on.
    /// </summary>
    private GameObject policeCar;
    /// <summary>
    /// Once set, it stays true for the rest of this component's life; nothing here clears it.
    /// </summary>
    private bool selectionsApplied = false;
    
    /// <summary>
    /// When true, the Store interstitial goes through Chartboost even if a Unity ad is ready.
    /// </summary>
    public bool AmazonMarketAds;
    public Font fontD;

    /// <summary>
    /// Set when loadAsync starts and never cleared here. While it is set, LoadScene refuses new
    /// requests and OnGUI draws the loading overlay.
    /// </summary>
    private AsyncOperation operation;
    
    public LanguageManager thisLanguageManager;


    /// <summary>
    /// Static, so it is shared by all instances and survives scene loads.
    /// </summary>
    public static int adCount = 0;
    
    void Start()
    {
        // Awake already chose the language; Start applies the same choice again and falls back to
        // English when the system culture has no supported translation.
        thisLanguageManager = LanguageManager.Instance;
        SmartCultureInfo systemLanguage = thisLanguageManager.GetSupportedSystemLanguage();
        // If your game’s culture is not supported, or you just want to set an alternate language yourself, you could just do:
        if (systemLanguage != null)
            thisLanguageManager.ChangeLanguage(systemLanguage);
        else
            thisLanguageManager.ChangeLanguage("en");

        // Each load of a gameplay scene spends one unit of fuel, while Menu and Store cost
        // nothing. Reloading with R runs Start again and spends fuel again.
        if (Application.loadedLevelName != "Menu" && Application.loadedLevelName != "Store") {
            SIS.DBManager.IncreaseFunds("fuel", -1);
        }
    }

    /// <summary>
    /// Car choice, vehicle hiding, assist resets and the Store ad all happen here, before Start and
    /// before the first Update.
    /// </summary>
    void Awake()
    {
        thisLanguageManager = LanguageManager.Instance;
        SmartCultureInfo systemLanguage = thisLanguageManager.GetSupportedSystemLanguage();
        // If your game’s culture is not supported, or you just want to set an alternate language yourself, you could just do:
        if (systemLanguage != null)
            thisLanguageManager.ChangeLanguage(systemLanguage);
        else
            thisLanguageManager.ChangeLanguage("en");

        // Car setup happens only in gameplay scenes; Menu and Store go straight to the ad handling
        // below.
        if (Application.loadedLevelName != "Menu" && Application.loadedLevelName != "Store") {

            // The lookup must come before SetActive(false), because tag lookups only return active
            // objects. This stored reference is the only way Update can switch the police car back
            // on.
            policeCar = GameObject.FindGameObjectWithTag("PoliceCar");

            if (policeCar != null) {
                policeCar.SetActive(false);
            }

            // The checks run from vehicle40 down to vehicle2, so the highest-numbered selected
            // vehicle wins. When none is selected, or the selected slot is left empty, v1 is used.
            if (v1 != null) {
                if (SIS.DBManager.isSelected("vehicle40")) {
                    activeCar = v40;
                }
                else if (SIS.DBManager.isSelected("vehicle39")) {
                    activeCar = v39;
                }
                else if (SIS.DBManager.isSelected("vehicle38")) {
                    activeCar = v38;
                }
                else if (SIS.DBManager.isSelected("vehicle37")) {
                    activeCar = v37;
                }
                else if (SIS.DBManager.isSelected("vehicle36")) {
                    activeCar = v36;
                }
                else if (SIS.DBManager.isSelected("vehicle35")) {
                    activeCar = v35;
                }
                else if (SIS.DBManager.isSelected("vehicle34")) {
                    activeCar = v34;
                }
                else if (SIS.DBManager.isSelected("vehicle33")) {
                    activeCar = v33;
                }
                else if (SIS.DBManager.isSelected("vehicle32")) {
                    activeCar = v32;
                }
                else if (SIS.DBManager.isSelected("vehicle31")) {
                    activeCar = v31;
                }
                else if (SIS.DBManager.isSelected("vehicle30")) {
                    activeCar = v30;
                }
                else if (SIS.DBManager.isSelected("vehicle29")) {
                    activeCar = v29;
                }
                else if (SIS.DBManager.isSelected("vehicle28")) {
                    activeCar = v28;
                }
                else if (SIS.DBManager.isSelected("vehicle27")) {
                    activeCar = v27;
                }
                else if (SIS.DBManager.isSelected("vehicle26")) {
                    activeCar = v26;
                }
                else if (SIS.DBManager.isSelected("vehicle25")) {
                    activeCar = v25;
                }
                else if (SIS.DBManager.isSelected("vehicle24")) {
                    activeCar = v24;
                }
                else if (SIS.DBManager.isSelected("vehicle23")) {
                    activeCar = v23;
                }
                else if (SIS.DBManager.isSelected("vehicle22")) {
                    activeCar = v22;
                }
                else if (SIS.DBManager.isSelected("vehicle21")) {
                    activeCar = v21;
                }
                else if (SIS.DBManager.isSelected("vehicle20")) {
                    activeCar = v20;
                }
                else if (SIS.DBManager.isSelected("vehicle19")) {
                    activeCar = v19;
                }
                else if (SIS.DBManager.isSelected("vehicle18")) {
                    activeCar = v18;
                }
                else if (SIS.DBManager.isSelected("vehicle17")) {
                    activeCar = v17;
                }
                else if (SIS.DBManager.isSelected("vehicle16")) {
                    activeCar = v16;
                }
                else if (SIS.DBManager.isSelected("vehicle15")) {
                    activeCar = v15;
                }
                else if (SIS.DBManager.isSelected("vehicle14")) {
                    activeCar = v14;
                }
                else if (SIS.DBManager.isSelected("vehicle13")) {
                    activeCar = v13;
                }
                else if (SIS.DBManager.isSelected("vehicle12")) {
                    activeCar = v12;
                }
                else if (SIS.DBManager.isSelected("vehicle11")) {
                    activeCar = v11;
                }
                else if (SIS.DBManager.isSelected("vehicle10")) {
                    activeCar = v10;
                }
                else if (SIS.DBManager.isSelected("vehicle9")) {
                    activeCar = v9;
                }
                else if (SIS.DBManager.isSelected("vehicle8")) {
                    activeCar = v8;
                }
                else if (SIS.DBManager.isSelected("vehicle7")) {
                    activeCar = v7;
                }
                else if (SIS.DBManager.isSelected("vehicle6")) {
                    activeCar = v6;
                }
                else if (SIS.DBManager.isSelected("vehicle5")) {
                    activeCar = v5;
                }
                else if (SIS.DBManager.isSelected("vehicle4")) {
                    activeCar = v4;
                }
                else if (SIS.DBManager.isSelected("vehicle3")) {
                    activeCar = v3;
                }
                else if (SIS.DBManager.isSelected("vehicle2")) {
                    activeCar = v2;
                }
                else {
                    activeCar = v1;
                }

                if (activeCar == null) {
                    activeCar = v1;
                }
            }
            else {
                // Fallback for scenes that place their own car: the Car-tagged object gets the
                // scene's Skidmarks and the EnergyBar object for its DashBoard.
                activeCar = GameObject.FindGameObjectWithTag("Car");

                if (activeCar != null) {
                    if (activeCar.GetComponent<CarDynamics>() != null) {
                        activeCar.GetComponent<CarDynamics>().skidmarks = UnityEngine.Object.FindObjectOfType<Skidmarks>();
                        activeCar.GetComponentInChildren<DashBoard>().bar = FindObjectOfType<EnergyBar>().gameObject;
                    }
                }
            }

            // Runs on both paths, so when a QuestManagerC exists it follows whichever car was
            // chosen above.
            Manager = FindObjectOfType(typeof(QuestManagerC)) as QuestManagerC;

            if (Manager != null)
            {
                Manager.Player = activeCar;
            }


            // Every slot is switched off here, including the chosen one, so the selection above
            // must come first; the chosen car is switched back on after the ad setup. For v1 to v3
            // the parent object is hidden as well, and the chosen car's parent is re-enabled
            // later.
            if (v1 != null) {
                if (v1.transform.parent != null) {
                    v1.transform.parent.gameObject.SetActive(false);
                }
                v1.SetActive(false);

                if (v2.transform.parent != null) {
                    v2.transform.parent.gameObject.SetActive(false);
                }
                v2.SetActive(false);

                if (v3.transform.parent != null) {
                    v3.transform.parent.gameObject.SetActive(false);
                }
                v3.SetActive(false);

                v4.SetActive(false);
                v5.SetActive(false);
                v6.SetActive(false);
                v7.SetActive(false);
                v8.SetActive(false);
                v9.SetActive(false);
                v10.SetActive(false);
                v11.SetActive(false);
                v12.SetActive(false);
                v13.SetActive(false);
                v14.SetActive(false);
                v15.SetActive(false);
                v16.SetActive(false);
                v17.SetActive(false);
                v18.SetActive(false);
                v19.SetActive(false);
                v20.SetActive(false);
                v21.SetActive(false);
                v22.SetActive(false);
                v23.SetActive(false);
                v24.SetActive(false);
                v25.SetActive(false);
                v26.SetActive(false);
                v27.SetActive(false);
                v28.SetActive(false);
                v29.SetActive(false);
                v30.SetActive(false);


                if (v31 != null)
                {
                    v31.SetActive(false);
                }
                if (v32 != null)
                {
                    v32.SetActive(false);
                }
                if (v33 != null)
                {
                    v33.SetActive(false);
                }
                if (v34 != null)
                {
                    v34.SetActive(false);
                }
                if (v35 != null)
                {
                    v35.SetActive(false);
                }
                if (v36 != null)
                {
                    v36.SetActive(false);
                }
                if (v37 != null)
                {
                    v37.SetActive(false);
                }
                if (v38 != null)
                {
                    v38.SetActive(false);
                }
                if (v39 != null)
                {
                    v39.SetActive(false);
                }
                if (v40 != null)
                {
                    v40.SetActive(false);
                }
            }
            else {
                Debug.Log("V1 NULL - Proceeding");
            }

        }

        // Unity Ads is initialised with precaching only on platforms that report support;
        // elsewhere only a log line is written.
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }

        // With int bounds the upper bound is excluded, so r is 1 to 4. Values 1 to 3 pick RateIt,
        // RateIt2 and RateIt3, and 4 falls to the default, RateIt4, giving each message a
        // one-in-four chance.
        int r = UnityEngine.Random.Range(1, 5);

        if (thisLanguageManager != null) { 
            switch (r)
            {
                case 1:
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RateIt"));
                    break;
                case 2:
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RateIt2"));
                    break;
                case 3:
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RateIt3"));
                    break;
                default:
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RateIt4"));
                    break;
            }
        }

        adCount++;

        Debug.Log("Awake: " + adCount);


        // This resets the counter on every Awake. Starting from 0, the increment gives 1 and this
        // check puts it back to 0, so the adCount <= 0 tests below always pass.
        if (adCount >= 1)
        {
            adCount = 0;
        }

        // Turns the chosen car back on after every slot was switched off, along with its parent
        // when it has one. It then resets the car to rear-wheel drive with ABS, TCS and ESP off;
        // Update's first frame turns purchased options back on.
        if (Application.loadedLevelName != "Menu" && Application.loadedLevelName != "Store")
        {
            activeCar.SetActive(true);

            if (activeCar.transform.parent != null)
            {
                activeCar.transform.parent.gameObject.SetActive(true);
            }

            if (activeCar.GetComponent<CarDynamics>() != null)
            {
                activeCar.GetComponent<CarDynamics>().skidmarks = UnityEngine.Object.FindObjectOfType<Skidmarks>();
                activeCar.GetComponentInChildren<DashBoard>().bar = FindObjectOfType<EnergyBar>().gameObject;
            }

            if (activeCar.GetComponent<Drivetrain>() != null)
            {
                activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.RWD);
            }

            if (activeCar.GetComponent<CarController>() != null)
            {
                activeCar.GetComponent<CarController>().ABS = false;
                activeCar.GetComponent<CarController>().TCS = false;
                activeCar.GetComponent<CarController>().ESP = false;
            }
            
            
        }

        // With a DBManager instance, the Store interstitial is skipped when either no-ads product
        // is owned. Without one, purchases can't be checked and the ad is attempted every time the
        // Store loads.
        if (SIS.DBManager.GetInstance()) {

            if (!SIS.DBManager.isPurchased("no_ads_cars") && !SIS.DBManager.isPurchased("no_ads")) {
                if (adCount <= 0 && Application.loadedLevelName == "Store") {
                    // A ready Unity ad is shown unless AmazonMarketAds sends it to Chartboost
                    // instead. When no Unity ad is ready, Chartboost is used whatever the flag
                    // says.
                    if (Advertisement.isReady()) {

                        if (!AmazonMarketAds) {
                            Advertisement.Show();
                        }
                        else {
                            Chartboost.showInterstitial(CBLocation.Default);
                        }
                    }
                    else {
                        Chartboost.showInterstitial(CBLocation.Default);
                    }
                }
                else {
                }
            }
            else {
                Debug.Log("No ads");
            }
        }
        else {

            if (adCount <= 0 && Application.loadedLevelName == "Store")
            {
                
                if (Advertisement.isReady())
                {

                    if (!AmazonMarketAds) {
                        Advertisement.Show();
                    }
                    else {
                        Chartboost.showInterstitial(CBLocation.Default);
                    }
                    
                }
                else {
                    Chartboost.showInterstitial(CBLocation.Default);
                }
            }
            else
            {
            }

            Debug.Log("No DBManager");
        }


    }

    /// <summary>
    /// Escape goes to Menu, or quits when already in Menu. Q and the RateUs button both open Store,
    /// and R reloads the current scene. These checks run in every scene.
    /// </summary>
    public void Update() {

        
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (Application.loadedLevelName != "Menu") {
                LoadScene("Menu");
            }
            else {
                Application.Quit();
            }
        }

        if (CFInput.GetKeyDown(KeyCode.Q)) {
            LoadScene("Store");
        }

        if (CFInput.GetKeyDown(KeyCode.R)) {
            LoadScene(Application.loadedLevelName);
        }

        // GetButton is true on every frame the button is held, so this can call LoadScene many
        // times; after the first call starts a load, the operation check in LoadScene ignores the
        // rest.
        if (CFInput.GetButton("RateUs")) {
            LoadScene("Store");
        }

        // On the first frame, the store selections are applied to the car; the buttons and keys below
        // may change them afterwards. Every block only acts when the current state differs.
        if (Application.loadedLevelName != "Menu" && Application.loadedLevelName != "Store" && !selectionsApplied) {

            // This only switches the police car on.
            if (SIS.DBManager.isSelected("cop_mode") && policeCar.activeSelf == false) {

                policeCar.SetActive(true);

                if (policeCar.activeSelf) {
                    // Each time the police car is switched on, its AI is given the player's car as
                    // the target to chase.
                    policeCar.GetComponent<UnitySampleAssets.Vehicles.Car.CarAIControl>().SetTarget(activeCar.transform);
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.PoliceModeOn"));
                }
            }

            // Only switches traffic on; turning it off is left to the Delete key.
            if (SIS.DBManager.isSelected("traffic") && trafficManagerControl.activeSelf == false) {
                trafficManagerControl.SetActive(true);

                if (trafficManagerControl.activeSelf) {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TrafficModeOn"));
                }
                else {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TrafficModeOff"));
                }
            }

            // Tilt clears aimScreen. Wheel shows the on-screen Walk stick and hides the LEFT and
            // RIGHT touch zones. With neither selected, the zones are shown and the stick is
            // hidden. When both are selected, tilt wins because it is checked first.
            if (SIS.DBManager.isSelected("tilt")) {
                if (activeCar.GetComponent<AxisCarController>().aimScreen == true) {
                    activeCar.GetComponent<AxisCarController>().aimScreen = false;
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.Tilt"));
                }
            }
            else if (SIS.DBManager.isSelected("wheel")) {
                if (!CFInput.ctrl.GetStick("Walk").Enabled()) {
                    CFInput.ctrl.GetStick("Walk").Enable();
                    CFInput.ctrl.GetStick("Walk").Show();
                    CFInput.ctrl.GetZone("LEFT").Hide();
                    CFInput.ctrl.GetZone("RIGHT").Hide();
                }
            }
            else {
                if (CFInput.ctrl.GetStick("Walk").Enabled()) {
                    CFInput.ctrl.GetStick("Walk").Disable();
                    CFInput.ctrl.GetStick("Walk").Hide();
                    CFInput.ctrl.GetZone("LEFT").Show();
                    CFInput.ctrl.GetZone("RIGHT").Show();
                }
            }

            // Only switches to manual; the ManualGear button switches back.
            if (SIS.DBManager.isSelected("mt") && activeCar.GetComponent<Drivetrain>().automatic == true) {
                activeCar.GetComponent<Drivetrain>().automatic = false;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ManualTransmission"));
            }

            // Awake forced ABS, TCS and ESP off, so each selected assist is turned back on here
            // and its message shown.
            if (SIS.DBManager.isSelected("abs") && activeCar.GetComponent<CarController>().ABS == false) {
                activeCar.GetComponent<CarController>().ABS = true;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ABSON"));
            }

            if (SIS.DBManager.isSelected("tcs") && activeCar.GetComponent<CarController>().TCS == false) {
                activeCar.GetComponent<CarController>().TCS = true;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TCSON"));
            }

            if (SIS.DBManager.isSelected("esp") && activeCar.GetComponent<CarController>().ESP == false) {
                activeCar.GetComponent<CarController>().ESP = true;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ESPON"));
            }

            // The drive mode is chosen in the order AWD, then FWD, then RWD as the default; for
            // example, with both awd and fwd selected the car ends up AWD. The transmission field
            // is assigned as well as SetTransmission being called, and every later check reads
            // that field.
            if (SIS.DBManager.isSelected("awd")) {
                if (activeCar.GetComponent<Drivetrain>().transmission != Drivetrain.Transmissions.AWD) {
                    activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.AWD);
                    activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.AWD;
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.AWD"));
                }
            }
            else if (SIS.DBManager.isSelected("fwd")) {
                if (activeCar.GetComponent<Drivetrain>().transmission != Drivetrain.Transmissions.FWD) {
                    activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.FWD);
                    activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.FWD;
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.FWD"));
                }
            }
            else {
                if (activeCar.GetComponent<Drivetrain>().transmission != Drivetrain.Transmissions.RWD) {
                    activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.RWD);
                    activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.RWD;
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RWD"));
                }
            }

            selectionsApplied = true;
        }

        // The manual toggles below check the purchase record, not the selection, so an owned
        // feature can be switched on or off at any time.
        if (CFInput.GetButtonDown("PoliceMode")) {
            if (SIS.DBManager.isPurchased("cop_mode"))
            {
                policeCar.SetActive(!policeCar.activeSelf);
                if (policeCar.activeSelf)
                {
                    policeCar.GetComponent<UnitySampleAssets.Vehicles.Car.CarAIControl>().SetTarget(activeCar.transform);
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.PoliceModeOn"));
                }
                else {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.PoliceModeOff"));
                }
            }
            else { 
                ScoreFlash.Push("Use Miles to Unlock Cop Mode in Garage Upgrades!");
            }
        }

        // Switches between the on-screen Walk stick and the LEFT/RIGHT touch zones, the same two
        // states that the wheel selection sets.
        if (CFInput.GetButtonDown("WheelOn")) {

            if (!CFInput.ctrl.GetStick("Walk").Enabled()) {
                CFInput.ctrl.GetStick("Walk").Enable();
                CFInput.ctrl.GetStick("Walk").Show();
                CFInput.ctrl.GetZone("LEFT").Hide();
                CFInput.ctrl.GetZone("RIGHT").Hide();
            }
            else {
                CFInput.ctrl.GetStick("Walk").Disable();
                CFInput.ctrl.GetStick("Walk").Hide();
                CFInput.ctrl.GetZone("LEFT").Show();
                CFInput.ctrl.GetZone("RIGHT").Show();
            }
        }

        // Setting rotation to identity stands the car upright but also turns it to face the world
        // forward axis; its position stays the same. The repair flag is set only on cars that
        // carry CarDamage.
        if (CFInput.GetButtonDown("Flip")) {
            if (SIS.DBManager.isPurchased("repair")) {
                activeCar.transform.rotation = Quaternion.identity;
                if (activeCar.GetComponent<CarDamage>() != null) {
                    activeCar.GetComponent<CarDamage>().repair = true;
                }
            }
            else { 
                ScoreFlash.Push("Use Miles to Unlock Repair Mode in Garage Upgrades!");
            }

            Debug.Log("Flip");
        }

        // The Delete key toggles traffic, but only when traffic is purchased.
        if (CFInput.GetKeyDown(KeyCode.Delete)) {

            if (SIS.DBManager.isPurchased("traffic"))
            {
                trafficManagerControl.SetActive(!trafficManagerControl.activeSelf);

                if (trafficManagerControl.activeSelf)
                {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TrafficModeOn"));
                }
                else
                {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TrafficModeOff"));
                }
            }
            else {
                ScoreFlash.Push("Use Miles to Unlock Traffic Mode in Garage Upgrades!");
            }
            
        }

        // No purchase is needed here; the gearbox flips between manual and automatic on each
        // press.
        if (CFInput.GetButtonDown("ManualGear")) {
            activeCar.GetComponent<Drivetrain>().automatic = !activeCar.GetComponent<Drivetrain>().automatic;
            if (activeCar.GetComponent<Drivetrain>().automatic) {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.AutomaticTransmission"));
            }
            else {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ManualTransmission"));
            }

        }

        // aimScreen true is reported as screen steering and false as tilt, matching the tilt
        // selection above, which clears it.
        if (CFInput.GetKeyDown(KeyCode.Dollar)) {
            activeCar.GetComponent<AxisCarController>().aimScreen = !activeCar.GetComponent<AxisCarController>().aimScreen;

            if (activeCar.GetComponent<AxisCarController>().aimScreen) {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.Screen"));
            }
            else {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.Tilt"));
            }
        }

        // The ABS, TCS and ESP buttons each flip one CarController flag and show its new state;
        // none of them needs a purchase.
        if (CFInput.GetButtonDown("ABS")) {
            activeCar.GetComponent<CarController>().ABS = !activeCar.GetComponent<CarController>().ABS;

            if (activeCar.GetComponent<CarController>().ABS) {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ABSON"));
            }
            else {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ABSOFF"));
            }
        }

        if (CFInput.GetButtonDown("TCS")) {
            activeCar.GetComponent<CarController>().TCS = !activeCar.GetComponent<CarController>().TCS;

            if (activeCar.GetComponent<CarController>().TCS) {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TCSON"));
            }
            else {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.TCSOFF"));
            }
        }

        if (CFInput.GetButtonDown("ESP")) {
            activeCar.GetComponent<CarController>().ESP = !activeCar.GetComponent<CarController>().ESP;

            if (activeCar.GetComponent<CarController>().ESP) {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ESPON"));
            }
            else {
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.ESPOFF"));
            }
        }

        // Cycles AWD to RWD to FWD and back to AWD; any mode other than AWD or RWD becomes AWD.
        if (CFInput.GetKeyDown(KeyCode.Ampersand)) {
            if (activeCar.GetComponent<Drivetrain>().transmission == Drivetrain.Transmissions.AWD) {
                activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.RWD);
                activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.RWD;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.RWD"));
            }
            else if (activeCar.GetComponent<Drivetrain>().transmission == Drivetrain.Transmissions.RWD) {
                activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.FWD);
                activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.FWD;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.FWD"));
            }
            else {
                activeCar.GetComponent<Drivetrain>().SetTransmission(Drivetrain.Transmissions.AWD);
                activeCar.GetComponent<Drivetrain>().transmission = Drivetrain.Transmissions.AWD;
                ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.AWD"));
            }
        }


    }

    #region reward ad
    /// <summary>
    /// Shows a rewarded video from the rewardedVideoZone placement with the game paused; the result
    /// arrives later in HandleShowResultWithReward. When no video is ready, only a message is
    /// shown.
    /// </summary>
    public void ShowRewardedAd() {
        var options = new ShowOptions();
        options.pause = true;
        options.resultCallback = HandleShowResultWithReward;

        if (Advertisement.isReady("rewardedVideoZone"))
        {
            Advertisement.Show("rewardedVideoZone", options);
        }
        else {
            ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.NoVideo"));
        }
    }

    /// <summary>
    /// Only a finished view pays out: 100 coins, and only when a DBManager instance exists. Skipped
    /// and failed views give nothing.
    /// </summary>
    private void HandleShowResultWithReward(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully completed. Rewarding the player...");
                if (SIS.DBManager.GetInstance()) {
                    SIS.DBManager.IncreaseFunds("coins", 100);
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }


    #endregion


    /// <summary>
    /// Ignores empty names and any request made after a load has started. Level 2 needs at least
    /// 1000 coins and Level 3 at least 1500; the coins are checked but not spent. With 1200 coins,
    /// for example, Level 2 loads while Level 3 is refused with a message.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        if (!string.IsNullOrEmpty(sceneName) && operation == null)
        {
            if (sceneName == "Level 2")
            {
                if (SIS.DBManager.GetFunds("coins") < 1000)
                {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.OneKmRegion"));
                    return;
                }
                else
                {
                    StartCoroutine(loadAsync(sceneName));
                }
            }
            else if (sceneName == "Level 3")
            {
                if (SIS.DBManager.GetFunds("coins") < 1500)
                {
                    ScoreFlash.Push(thisLanguageManager.GetTextValue("Cars.OneHalfKmRegion"));
                    return;
                }
                else
                {
                    StartCoroutine(loadAsync(sceneName));
                }
            }
            else
            {
                StartCoroutine(loadAsync(sceneName));
            }
        }

    }

    /// <summary>
    /// Yielding a bool waits one frame, so the loop logs the progress once per frame until the load
    /// is done. operation stays set afterwards.
    /// </summary>
    IEnumerator loadAsync(string levelName)
    {
        operation = Application.LoadLevelAsync(levelName);

        while (!operation.isDone)
        {
            yield return operation.isDone;
            Debug.Log("loading progress: " + operation.progress);
        }

        Debug.Log("load done");
    }

    /// <summary>
    /// Draws a red loading overlay near the centre of the screen while a load is running. progress
    /// runs from 0 to 1, so 0.45 is shown as 45%, with N0 rounding to a whole number.
    /// </summary>
    void OnGUI()
    {
        GUIStyle myStyle = new GUIStyle();
        myStyle.normal.textColor = Color.red;
        myStyle.alignment = TextAnchor.UpperLeft;
        GUI.skin.font = fontD;

        if (operation != null)
        {
            GUI.Label(new Rect(Screen.width / 2 - 50, Screen.height / 2, Screen.width, 50), string.Format("{0:N0}%", operation.progress * 100), myStyle);
            GUI.Label(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 50, Screen.width, 50), thisLanguageManager.GetTextValue("Cars.Wait"), myStyle);
        }
    }

}
