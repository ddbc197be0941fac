/*
 * Checks the gameplay components in EffectTests (visual effect helpers, enemies reaching the
 * target, death handling, tutorial visibility and game-data loading) and the coin payouts in
 * RewardTests. Most tests build inactive objects with Make, set their fields, activate them, and
 * then step time with Host.Frame or Host.Run before asserting. Fields are set before
 * SetActive(true) so that the components' start-up code already sees them. Reward tests read the
 * balance straight from the PlayerPrefs key "coins", so every payout is checked through persisted
 * storage.
 */
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class EffectTests : TestBase
{
    /// <summary>
    /// Tags the camera MainCamera and activates it, so a lookup by that tag finds it as the view
    /// that mouse positions are projected from in the demo tests.
    /// </summary>
    static Camera MainCamera()
    {
        Camera camera = Make<Camera>();
        camera.tag = "MainCamera";
        camera.gameObject.SetActive(true);
        return camera;
    }

    /// <summary>
    /// Scale sets the box's extent, so a wall at z = 10 with a z-scale of 1 has its near face at z
    /// = 9.5, the hit point the click tests rely on.
    /// </summary>
    static GameObject Wall(Vector3 position, Vector3 scale)
    {
        BoxCollider box = Make<BoxCollider>("Wall");
        box.transform.position = position;
        box.transform.localScale = scale;
        box.gameObject.SetActive(true);
        return box.gameObject;
    }

    /// <summary>
    /// With a 0.2 s duration and intensity 2, the light reads 1 at 0.1 s, which is halfway down a
    /// linear fade. After 0.25 s it has passed the duration, so it is clamped at exactly zero and
    /// the Light component is switched off.
    /// </summary>
    [Fact]
    public void ExplosionLightFadesToZeroThenGoesOff()
    {
        Light light = Make<Light>();
        ExplosionLight fade = light.gameObject.AddComponent<ExplosionLight>();
        fade.LightDuration = 0.2f;
        fade.LightIntensity = 2f;
        light.gameObject.SetActive(true);
        Host.Frame(0.1f);
        Assert.Equal(1f, light.intensity, 3);
        Host.Run(0.15f, 0.05f);
        Assert.Equal(0f, light.intensity);
        Assert.False(light.enabled);
    }

    [Fact]
    public void ExplosionDemoSpawnsTheChosenExplosionAtTheHit()
    {
        MainCamera();
        // Both walls lie on the line of the click, but only the nearer one at z = 10 is hit; its
        // face is at z = 9.5.
        Wall(new Vector3(0, 0, 10), new Vector3(4, 4, 1));
        Wall(new Vector3(0, 0, 20), new Vector3(8, 8, 1));
        GameObject small = Host.Prefab("Small"), big = Host.Prefab("Big");
        // Only the big prefab carries the tag, so the lookup by tag can see only its clone and not
        // a stray Small spawn.
        big.tag = "Explosion";
        ExplosionDemo demo = Make<ExplosionDemo>();
        demo.Explosions = new[] { small, big };
        demo.gameObject.SetActive(true);
        // The GUI button labelled "Big" picks the second entry of Explosions before the mouse
        // press.
        Host.ClickGUI("Big");
        Input.PressMouse(new Vector3(400, 300, 0));
        Host.Frame();
        GameObject spawned = GameObject.FindGameObjectsWithTag("Explosion").Single();
        Assert.Equal("Big(Clone)", spawned.name);
        // The hit at z = 9.5 is pulled back by 1 toward the camera, which puts the spawn at 8.5.
        Assert.True(Vector3.Distance(new Vector3(0, 0, 8.5f), spawned.transform.position) < 1e-4f);
        // A further frame spawns nothing new, so one press yields exactly one explosion.
        Host.Frame();
        Assert.Single(GameObject.FindGameObjectsWithTag("Explosion"));
    }

    [Fact]
    public void WallClickPlacesTheEffectAlongTheSurfaceNormal()
    {
        MainCamera();
        GameObject wall = Wall(new Vector3(0, 0, 10), new Vector3(10, 10, 1));
        WFX_Demo demo = Make<WFX_Demo>();
        demo.particle = Host.Prefab("Sparks");
        wall.AddComponent<WFX_Demo_Wall>().demo = demo;
        Input.PressMouse(new Vector3(400, 300, 0));
        Host.Click(wall);
        // The prefab is untagged, so the clone is picked out by its name among all untagged
        // objects.
        GameObject sparks = GameObject.FindGameObjectsWithTag("Untagged").Single(g => g.name == "Sparks(Clone)");
        // Spawned at the hit point 9.5, with forward turned to the wall's outward normal (0, 0,
        // -1), which faces the camera.
        Assert.True(Vector3.Distance(new Vector3(0, 0, 9.5f), sparks.transform.position) < 1e-4f);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), sparks.transform.forward) < 1e-4f);
    }

    [Fact]
    public void ShurikenIsDestroyedOrDeactivatedOnceItsParticlesDie()
    {
        var effects = new List<WFX_AutoDestructShuriken>();
        // One instance destroys itself and the other only deactivates, so both paths are checked
        // against the same 1 s particle duration.
        foreach (bool onlyDeactivate in new[] { false, true })
        {
            WFX_AutoDestructShuriken effect = Make<WFX_AutoDestructShuriken>();
            effect.GetComponent<ParticleSystem>().duration = 1f;
            effect.OnlyDeactivate = onlyDeactivate;
            effect.gameObject.SetActive(true);
            effects.Add(effect);
        }
        // At 0.9 s the 1 s duration has not run out, so both are still alive. At 1.6 s the
        // particles are gone: the destroyed one converts to false through Unity's object bool
        // check, and the other survives but is inactive.
        Host.Run(0.9f, 0.05f);
        Assert.All(effects, e => Assert.True(e.gameObject.activeSelf));
        Host.Run(0.7f, 0.05f);
        Assert.False(effects[0].gameObject);
        Assert.True(effects[1].gameObject);
        Assert.False(effects[1].gameObject.activeSelf);
    }

    [Fact]
    public void DemoDeleteAfterDelayAndRandomDir()
    {
        WFX_Demo_DeleteAfterDelay delete = Make<WFX_Demo_DeleteAfterDelay>();
        delete.delay = 0.5f;
        delete.gameObject.SetActive(true);
        // At 0.45 s of a 0.5 s delay the object still exists. One more 0.1 s step destroys it.
        Host.Run(0.45f, 0.05f);
        Assert.True(delete.gameObject);
        Host.Run(0.1f, 0.05f);
        Assert.False(delete.gameObject);

        WFX_Demo_RandomDir random = Make<WFX_Demo_RandomDir>();
        random.gameObject.SetActive(true);
        // Only the yaw is randomised: x and z stay at zero, and y falls anywhere in 0 to 360
        // degrees.
        Vector3 e = random.transform.eulerAngles;
        Assert.Equal(0f, e.x + e.z, 3);
        Assert.InRange(e.y, 0f, 360f);
    }

    [Fact]
    public void LightFlickerTogglesEveryInterval()
    {
        Light light = Make<Light>();
        light.gameObject.AddComponent<WFX_LightFlicker>().time = 0.1f;
        light.gameObject.SetActive(true);
        var states = new List<bool>();
        // With time = 0.1 and 0.05 s frames, each on or off state lasts two frames, and the first
        // frame already shows the light off.
        for (int i = 0; i < 8; i++)
        {
            Host.Frame(0.05f);
            states.Add(light.enabled);
        }
        Assert.Equal(new[] { false, false, true, true, false, false, true, true }, states);
    }

    [Fact]
    public void MeshBillboardFacesTheRenderingCamera()
    {
        Mesh shared = new Mesh { vertices = new[] { new Vector3(1, 0, 0) } };
        ParticleSystemRenderer renderer = Make<ParticleSystemRenderer>();
        renderer.mesh = shared;
        renderer.gameObject.AddComponent<WFX_ParticleMeshBillboard>();
        renderer.gameObject.SetActive(true);
        Camera camera = Make<Camera>();
        // A yaw of 90 turns the vertex (1, 0, 0) into (0, 0, -1), so the billboard applies the
        // camera's rotation to the vertices.
        camera.transform.rotation = Quaternion.Euler(0, 90, 0);
        Host.Render(camera);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), renderer.mesh.vertices[0]) < 1e-4f);
        // The shared mesh keeps its original vertex, so the billboard edits its own mesh copy and
        // not the asset other renderers use.
        Assert.Equal(new Vector3(1, 0, 0), shared.vertices[0]);
    }

    /// <summary>
    /// zombieScore starts at 1, so one enemy reaching the target takes it to 0. The pool must exist
    /// in PoolManager.Pools before the agents start, because they look it up by poolName.
    /// </summary>
    [Fact]
    public void EnemyReachingTheTargetCostsAPointAndGoesBackToItsPool()
    {
        PlayingDataManager data = Make<PlayingDataManager>();
        data.gameObject.SetActive(true);
        data.zombieScore = 1;
        PoolManager.Pools["Enemies"] = new SpawnPool();
        var enemies = new List<NavMeshAgent>();
        for (int i = 0; i < 2; i++)
        {
            NavMeshAgent agent = Make<NavMeshAgent>();
            agent.gameObject.AddComponent<DefenceTwoPointReachDestination>().poolName = "Enemies";
            agent.gameObject.SetActive(true);
            enemies.Add(agent);
        }
        Host.Frame();
        // Nothing is despawned on the first frame while the agents' remaining distance has not
        // been set.
        Assert.Empty(PoolManager.Pools["Enemies"].despawned);
        enemies[0].remainingDistance = 0.5f;
        Host.Frame();
        Assert.Equal(0, data.zombieScore);
        Assert.Equal(1, data.zombieEscapeCount);
        Assert.False(enemies[0].gameObject.activeSelf);
        // A remaining distance of 1 also sends the agent back to the pool, giving two despawns,
        // while the score and escape count stay at 0 and 1.
        enemies[1].remainingDistance = 1f;
        Host.Frame();
        Assert.Equal(0, data.zombieScore);
        Assert.Equal(1, data.zombieEscapeCount);
        Assert.Equal(2, PoolManager.Pools["Enemies"].despawned.Count);
    }

    /// <summary>
    /// RagdollDeath.Die and Death.Die both stop the agent. Once the DeathDisableNavMesh component
    /// is disabled, Death.Die leaves the agent moving.
    /// </summary>
    [Fact]
    public void DeathStopsTheAgentWhileEnabled()
    {
        NavMeshAgent agent = Make<NavMeshAgent>();
        RagdollDeath ragdoll = agent.gameObject.AddComponent<RagdollDeath>();
        Death death = agent.gameObject.AddComponent<Death>();
        DeathDisableNavMesh stopper = agent.gameObject.AddComponent<DeathDisableNavMesh>();
        agent.gameObject.SetActive(true);
        ragdoll.Die();
        Assert.True(agent.isStopped);
        agent.isStopped = false;
        death.Die();
        Assert.True(agent.isStopped);
        agent.isStopped = false;
        stopper.enabled = false;
        death.Die();
        Assert.False(agent.isStopped);
    }

    [Fact]
    public void TutorialAndHeliItemsHideUntilTheTutorialAndInMode4()
    {
        GameSettings settings = Make<GameSettings>();
        settings.gameObject.SetActive(true);
        var shown = new List<bool>();
        // Each pair is (TutorialCompleted flag, gameMode). An unfinished tutorial hides the item,
        // mode 4 hides it, and only (1, 1) keeps it shown.
        foreach (var (tutorial, mode) in new[] { (0, 1), (1, 4), (1, 1) })
        {
            PlayerPrefs.SetInt("TutorialCompleted", tutorial);
            settings.gameMode = mode;
            DisableForTutorialAndHeli item = Make<DisableForTutorialAndHeli>();
            item.gameObject.SetActive(true);
            Host.Frame();
            shown.Add(item.gameObject.activeSelf);
        }
        Assert.Equal(new[] { false, false, true }, shown);
    }

    [Fact]
    public void GameDataLoadsOnceOnFirstStart()
    {
        Make<GameDataFirstLoad>().gameObject.SetActive(true);
        Host.Frame();
        GameData loaded = GameData.Get;
        Assert.NotNull(loaded);
        // A second read of GameData.Get returns the same instance and yields no captured output.
        Assert.Equal("", Captured(() => Assert.Same(loaded, GameData.Get)));
    }
}

public class RewardTests : TestBase
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets its own
    /// PlayingDataManager, activated in the constructor.
    /// </summary>
    PlayingDataManager data;

    public RewardTests()
    {
        data = Make<PlayingDataManager>();
        data.gameObject.SetActive(true);
    }

    static int Coins { get { return PlayerPrefs.GetInt("coins"); } }

    /// <summary>
    /// Fills the manager's fields by reflection. GetField without binding flags finds only public
    /// instance fields, so these fields must be public and named exactly like this. The claim
    /// dialog starts hidden and the four buttons start shown, and one frame lets the manager start
    /// up with its references set.
    /// </summary>
    FreeRewardsManager FreeRewards()
    {
        FreeRewardsManager m = Make<FreeRewardsManager>();
        foreach (string name in new[] { "claimdialog", "freeclickBtn", "rewardvideoBtn", "facebookBtn", "twitterBtn" })
        {
            GameObject go = new GameObject(name);
            go.SetActive(name != "claimdialog");
            go.AddComponent<Button>();
            m.GetType().GetField(name).SetValue(m, go);
        }
        foreach (string name in new[] { "freeclickCash", "rewardvideoCash", "facebookCash", "twitterCash", "freeclicktimer", "freeclickclaimtext", "amtgaintext" })
        {
            m.GetType().GetField(name).SetValue(m, new GameObject(name).AddComponent<Text>());
        }
        m.gameObject.SetActive(true);
        Host.Frame();
        return m;
    }

    /// <summary>
    /// A free click pays 100, opens the claim dialog and disables its button. The timer then reads
    /// just under ten minutes ("00:09:5…").
    /// </summary>
    [Fact]
    public void FreeClickPaysThenLocksForTenMinutes()
    {
        FreeRewardsManager m = FreeRewards();
        Assert.True(m.freeclickBtn.GetComponent<Button>().interactable);
        m.ClaimFreeClick();
        Host.Frame();
        Assert.Equal(100, Coins);
        Assert.True(m.claimdialog.activeSelf);
        Assert.False(m.freeclickBtn.GetComponent<Button>().interactable);
        Assert.StartsWith("00:09:5", m.freeclicktimer.text);
        Assert.True(m.freeclicktimer.gameObject.activeSelf);
    }

    /// <summary>
    /// The video pays 50 only once, even across a second frame. Each follow bonus then adds 200, so
    /// 50 + 200 + 200 = 450. Both buttons stay hidden for a newly built manager, so the claimed
    /// state is persisted.
    /// </summary>
    [Fact]
    public void VideoAndFollowBonusesPayOnce()
    {
        FreeRewardsManager m = FreeRewards();
        m.ClaimVideo();
        Host.Frame();
        Assert.Equal(50, Coins);
        Host.Frame();
        Assert.Equal(50, Coins);
        m.ClaimFacebook();
        Assert.Equal("http://www.facebook.com/examplestudio/", Application.openedURL);
        m.ClaimTwitter();
        Assert.Equal(450, Coins);
        Assert.False(m.facebookBtn.activeSelf || m.twitterBtn.activeSelf);
        FreeRewardsManager next = FreeRewards();
        Assert.False(next.facebookBtn.activeSelf || next.twitterBtn.activeSelf);
        Assert.Equal("+$200", m.amtgaintext.text);
    }

    /// <summary>
    /// Sets the trigger's private drm field through NonPublic | Instance reflection and banks 120
    /// coins before the trigger is activated. Enabling the trigger deactivates it at once, which
    /// the helper asserts.
    /// </summary>
    DoubleRewardManager DoubleReward()
    {
        DoubleRewardManager manager = Make<DoubleRewardManager>();
        manager.popup = new GameObject("Popup");
        manager.popup.SetActive(false);
        manager.bonusObjects = new[] { new GameObject("Bonus") };
        manager.bonusObjects[0].SetActive(false);
        manager.gameObject.SetActive(true);
        DoubleRewardOnEnable trigger = Make<DoubleRewardOnEnable>();
        typeof(DoubleRewardOnEnable).GetField("drm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(trigger, manager);
        data.AddCoin(120);
        trigger.gameObject.SetActive(true);
        Assert.False(trigger.gameObject.activeSelf);
        return manager;
    }

    /// <summary>
    /// After 0.1 s the 120 coins have been doubled to 240, and both the popup and the bonus object
    /// are shown.
    /// </summary>
    [Fact]
    public void DoubleRewardPaysOnceAfterTheVideo()
    {
        DoubleRewardManager manager = DoubleReward();
        Host.Run(0.1f);
        Assert.Equal(240, Coins);
        Assert.True(manager.popup.activeSelf && manager.bonusObjects[0].activeSelf);
    }

    /// <summary>
    /// With the permanent flag set, the payout of 240 happens even though no rewarded video was
    /// watched.
    /// </summary>
    [Fact]
    public void PermanentDoubleRewardPaysWithoutAVideo()
    {
        data.isPermaDoubleReward = 1;
        DoubleRewardManager manager = DoubleReward();
        AD.rewardedVideoWatched = false;
        Host.Run(0.1f);
        Assert.Equal(240, Coins);
        Assert.True(manager.popup.activeSelf);
    }

    [Fact]
    public void PurchaseAsksTheEditionsProductAndPaysOnlyWhenTheStoreDoes()
    {
        // The product id asked for comes from the edition chosen in releaseBuild. Coins are
        // granted only when the store reports payment, and a disabled button sends no second
        // request. Paying for the double-reward product sets isPermaDoubleReward to 1.
        GarraRix.IAPSettings settings = Make<GarraRix.IAPSettings>();
        settings.releaseBuild = GarraRix.IAPSettings.RELEASE_BUILD.ZOMBIE_CRUSH_3;
        IAPManager iap = Make<IAPManager>();
        iap.iapSettings = settings;
        iap.gameObject.SetActive(true);
        IAPButtonClick button = Make<IAPButtonClick>();
        button.code = IAPManager.ITEM_CODE.COINS_3000_CODE;
        button.gameObject.SetActive(true);
        Host.Frame();

        button.DoBuy();
        Assert.Equal(new[] { ZombieCrush3.IAPSettings.COINS_3000_ID }, UnityPurchasing.requested);
        Assert.Equal(0, Coins);
        button.enabled = false;
        button.DoBuy();
        Assert.Single(UnityPurchasing.requested);

        UnityPurchasing.TestPay(ZombieCrush3.IAPSettings.COINS_3000_ID);
        Assert.Equal(3000, Coins);
        UnityPurchasing.TestPay(ZombieCrush3.IAPSettings.DOUBLE_REWARD_ID);
        Assert.Equal(1, data.isPermaDoubleReward);
    }

    /// <summary>
    /// At 0.05 s the ad has not been shown. By 0.15 s it has been shown exactly once, so the wait
    /// falls between these two times.
    /// </summary>
    [Fact]
    public void AdShowsATenthOfASecondAfterStart()
    {
        int before = AD.Instance.fullScreenShown;
        Make<WaitThenShowAD>().gameObject.SetActive(true);
        Host.Frame(0.05f);
        Assert.Equal(before, AD.Instance.fullScreenShown);
        Host.Run(0.1f, 0.05f);
        Assert.Equal(before + 1, AD.Instance.fullScreenShown);
    }
}
