/*
 * Tests UI and tween components by building them inactive with Make, wiring their serialized
 * fields, activating them and advancing simulated time with Host.Frame or Host.Run. Each test then
 * checks texts, colors, transforms, active flags or PlayerPrefs at chosen moments. Child adds
 * already active children under a parent. SignedZ turns Unity's 0 to 360 Euler angle into a signed
 * one so that clockwise turns compare as negative. TweenTests checks tweened values partway
 * through and at the end of their durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : TestBase
{
    static T Child<T>(Component parent, string name = null) where T : Component
    {
        T c = Make<T>(name, parent.transform);
        c.gameObject.SetActive(true);
        return c;
    }

    static float SignedZ(Transform t)
    {
        float z = t.eulerAngles.z;
        // For example, 280 becomes -80 and 16 stays 16.
        return z > 180f ? z - 360f : z;
    }

    [Fact]
    public void PopupAndInputPanelsTellHowTheyWereClosed()
    {
        PanelPopup popup = Make<PanelPopup>();
        popup.ShowUp();
        Assert.True(popup.gameObject.activeSelf);
        popup.Close();
        Assert.False(popup.gameObject.activeSelf);

        PanelInput panel = Make<PanelInput>();
        panel.input = panel.gameObject.AddComponent<InputField>();
        panel.ShowUp();
        panel.input.text = "hello";
        panel.Submit();
        // Submit marks the panel as submitted and hides it; a later Close clears that mark but
        // keeps the typed text until Reset empties it.
        Assert.True(panel.submit);
        Assert.False(panel.gameObject.activeSelf);
        panel.ShowUp();
        panel.Close();
        Assert.False(panel.submit);
        Assert.Equal("hello", panel.input.text);
        panel.Reset();
        Assert.Equal(string.Empty, panel.input.text);
    }

    [Fact]
    public void LoadingSpinnerTurns800DegreesASecond()
    {
        PanelLoading loading = Make<PanelLoading>();
        loading.img = Child<Image>(loading);
        loading.ShowUp();
        Host.Frame(0.1f);
        // A clockwise turn of 800 degrees per second over a 0.1 second frame gives 0.1 × 800 = 80
        // degrees, read as -80.
        Assert.Equal(-80f, SignedZ(loading.img.transform), 2);
    }

    [Fact]
    public void MessageListAddsOnTopReusesItemsAndResizes()
    {
        GameObject prefab = Host.Prefab("Item");
        prefab.AddComponent<Text>();
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20);
        MessageListManager list = Make<MessageListManager>();
        list.prefab = prefab.transform;
        list.gameObject.SetActive(true);

        list.Add("first");
        list.Add("second", fromTop: true);
        // fromTop puts "second" above "first" among the children.
        Assert.Equal(new[] { "second", "first" }, ChildTexts(list.transform).Select(t => t.text));
        // Rows are 20 high, so the second row sits one row down at y = -20, and the list grows to
        // 2 × 20 = 40.
        Assert.Equal(-20f, ChildTexts(list.transform)[1].GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(40f, list.GetComponent<RectTransform>().sizeDelta.y);

        list.Clear();
        Assert.Equal(0f, list.GetComponent<RectTransform>().sizeDelta.y);
        // Clear zeroes the height but keeps the item objects; the next Add reuses the first one,
        // so the second row stays with empty text and the height is one row, 20.
        list.Add("third");
        Assert.Equal(new[] { "third", "" }, ChildTexts(list.transform).Select(t => t.text));
        Assert.Equal(20f, list.GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void PlayerListFillsRowsClearsAndResizes()
    {
        Transform scroll = new GameObject("Scroll").transform;
        ((RectTransform)scroll).sizeDelta = new Vector2(0, 100);
        PlayerListManager list = Make<PlayerListManager>(null, scroll);
        list.items = new PlayerListItem[2];
        for (int i = 0; i < 2; i++)
        {
            PlayerListItem item = list.items[i] = Child<PlayerListItem>(list);
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 40);
            item.txtRank = Child<Text>(item);
            item.txtName = Child<Text>(item);
            item.txtStat = Child<Text>(item);
            item.txtContributes = Child<Text>(item);
        }
        list.gameObject.SetActive(true);
        list.Add("1", "Ace", "5", "50%");
        Assert.Equal("Ace", list.items[0].txtName.text);
        // Height is rows × 40 minus the scroll's 100: one row gives 40 − 100 = -60 and two give 80
        // − 100 = -20.
        Assert.Equal(-60f, list.GetComponent<RectTransform>().sizeDelta.y);
        list.Add("2", "Rex", "4", "40%");
        Assert.Equal(-20f, list.GetComponent<RectTransform>().sizeDelta.y);
        // With both slots full, the third entry lands in the last slot and the height stays at two
        // rows.
        list.Add("3", "Zed", "1", "10%");
        Assert.Equal("Zed", list.items[1].txtName.text);
        Assert.Equal(-20f, list.GetComponent<RectTransform>().sizeDelta.y);
        list.Clear();
        Assert.All(list.items, i => Assert.Equal(string.Empty, i.txtName.text));
        // With no rows left the height is 0 − 100.
        Assert.Equal(-100f, list.GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void ButtonControllerMarksTakenHighlightedOrNormal()
    {
        ButtonController button = Make<ButtonController>();
        Image bg = button.gameObject.AddComponent<Image>();
        button.gameObject.SetActive(true);
        // Red marks taken, green highlighted and gray normal; each call leaves only its own state
        // true.
        button.Red();
        Assert.Equal(Color.red, bg.color);
        Assert.True(button.IsTaken());
        button.Highlight();
        Assert.Equal(Color.green, bg.color);
        Assert.True(button.IsHighlighted() && !button.IsTaken());
        button.Normal();
        Assert.Equal(Color.gray, bg.color);
        Assert.False(button.IsHighlighted() || button.IsTaken());
    }

    [Fact]
    public void AnimateRocksTheLabelWhileInteractable()
    {
        Button button = Make<Button>();
        button.gameObject.AddComponent<Animate>();
        Text label = Child<Text>(button);
        button.gameObject.SetActive(true);
        var angles = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            Host.Frame();
            angles.Add(SignedZ(label.transform));
        }
        // Across 40 frames the label swings to about ±16 degrees.
        Assert.InRange(angles.Max(), 15f, 17f);
        Assert.InRange(angles.Min(), -17f, -15f);
        // Once the button is not interactable, the rotation holds still from one frame to the
        // next.
        button.interactable = false;
        float z = SignedZ(label.transform);
        Host.Frame();
        Assert.Equal(z, SignedZ(label.transform));
    }

    [Fact]
    public void UnlockIconFollowsItsOwnKeyWhenAsked()
    {
        EnableDisableNewUnlockIcon badge = Make<EnableDisableNewUnlockIcon>();
        badge.iconType = EnableDisableNewUnlockIcon.IconType.GRENADE;
        badge.icon = Child<Image>(badge).transform;
        PlayerPrefs.SetInt("new_weapon_unlock_notification", 1);
        // A GRENADE icon reads only its own key, so the weapon key leaves it hidden.
        badge.EnableOrDisableIconAccordingly();
        Assert.False(badge.icon.gameObject.activeSelf);
        PlayerPrefs.SetInt("new_grenade_unlock_notification", 1);
        badge.EnableOrDisableIconAccordingly();
        Assert.True(badge.icon.gameObject.activeSelf);
        // Clearing does not hide the icon at once and leaves other icon types' keys in place; only
        // the next check hides it.
        badge.ClearUnlockStatus();
        Assert.True(badge.icon.gameObject.activeSelf);
        Assert.True(PlayerPrefs.HasKey("new_weapon_unlock_notification"));
        badge.EnableOrDisableIconAccordingly();
        Assert.False(badge.icon.gameObject.activeSelf);
    }

    [Fact]
    public void HideIfPrefIsOneHidesOnceThePrefIsSet()
    {
        HideIfPrefIsOne hide = Make<HideIfPrefIsOne>();
        hide.pref = "seen";
        hide.gameObject.SetActive(true);
        // The pref is checked every frame, not only at start, so setting it later still hides the
        // object.
        Host.Frame();
        Assert.True(hide.gameObject.activeSelf);
        PlayerPrefs.SetInt("seen", 1);
        Host.Frame();
        Assert.False(hide.gameObject.activeSelf);
    }

    [Fact]
    public void DisableAfterSecondsWaitsTheFullTimeOnEachEnable()
    {
        DisableAfterSeconds timer = Make<DisableAfterSeconds>();
        timer.secondsToWait = 1f;
        timer.gameObject.SetActive(true);
        // At 0.9 of the 1 second it is still active; by 1.05 seconds it has turned itself off.
        Host.Run(0.9f, 0.05f);
        Assert.True(timer.gameObject.activeSelf);
        Host.Run(0.15f, 0.05f);
        Assert.False(timer.gameObject.activeSelf);
        timer.gameObject.SetActive(true);
        // Enabling it again restarts the full second, so it is still active 0.5 seconds later.
        Host.Run(0.5f, 0.05f);
        Assert.True(timer.gameObject.activeSelf);
    }

    [Fact]
    public void TimedObjectDestroyRemovesTheObjectAfterItsDelay()
    {
        TimedObjectDestroy timed = Make<TimedObjectDestroy>();
        timed.Delay = 1f;
        timed.gameObject.SetActive(true);
        GameObject go = timed.gameObject;
        Host.Run(0.9f, 0.05f);
        // A destroyed Unity object tests as false: it is still alive at 0.9 seconds and gone by
        // 1.1.
        Assert.True(go);
        Host.Run(0.2f, 0.05f);
        Assert.False(go);
    }

    [Fact]
    public void GotoSceneLoadsItsScene()
    {
        GotoScene go = Make<GotoScene>();
        go.sceneName = "MainMenu";
        go.Go();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void FinishGameStoresTypedOrRandomKills()
    {
        FinishGame finish = Make<FinishGame>();
        finish.txtZombieKilled = finish.gameObject.AddComponent<InputField>();
        // Empty input stores a random kill count from 1 to 999 and sets the finish flag to 1.
        finish.Go();
        Assert.InRange(PlayerPrefs.GetInt("MP_ZOMBIES_KILLED"), 1, 999);
        Assert.Equal(1, PlayerPrefs.GetInt("MP_FINISH_QUEST"));
        PlayerPrefs.DeleteAll();
        finish.txtZombieKilled.text = "many";
        // Text that is not a number throws before either key is written.
        Assert.Throws<FormatException>(() => finish.Go());
        Assert.False(PlayerPrefs.HasKey("MP_ZOMBIES_KILLED") || PlayerPrefs.HasKey("MP_FINISH_QUEST"));
    }

    [Fact]
    public void UtilitiesTrimEscapeCompareTypesAndTimeOut()
    {
        // TrimSpace turns null into an empty string; ReplaceUnsafeChars escapes &, ' and " as XML
        // entities.
        Assert.Equal(string.Empty, UtilStrings.TrimSpace(null));
        Assert.Equal("a b", UtilStrings.TrimSpace("  a b "));
        Assert.Equal("R&amp;D &apos;x&apos; &quot;y&quot;", UtilStrings.ReplaceUnsafeChars("R&D 'x' \"y\""));
        Assert.True(typeof(Button).IsSameOrSubclassOf(typeof(Selectable)));
        // A type counts as the same as or a subclass of itself, but a base class is not a subclass
        // of its derived class.
        Assert.True(typeof(Button).IsSameOrSubclassOf(typeof(Button)));
        Assert.False(typeof(Selectable).IsSameOrSubclassOf(typeof(Button)));
        Timeout zero = new Timeout(0);
        System.Threading.Thread.Sleep(5);
        // A zero timeout has expired after a short sleep, while Timeout(10) has not expired right
        // after creation.
        Assert.True(zero.HasTimeout());
        Assert.False(new Timeout(10).HasTimeout());
    }
}

public class TweenTests : TestBase
{
    [Fact]
    public void PanelAnimatesInThenOutAndBlocksRaycastsMeanwhile()
    {
        CanvasTracker tracker = Make<CanvasTracker>();
        GraphicRaycaster raycaster = tracker.gameObject.AddComponent<GraphicRaycaster>();
        tracker.graphicRaycasters = new[] { raycaster };
        tracker.gameObject.SetActive(true);
        PanelTweenAnimation panel = Make<PanelTweenAnimation>();
        panel.In = panel.useScaleIn = panel.useFadeIn = true;
        panel.Out = panel.useScaleOut = panel.useFadeOut = true;
        int inDone = 0, outDone = 0;
        panel.OnCompleteIn.AddListener(() => inDone++);
        panel.OnCompleteOut.AddListener(() => outDone++);

        panel.gameObject.SetActive(true);
        // Raycasts are blocked as soon as the panel starts animating in.
        Assert.False(raycaster.enabled);
        Host.Run(0.3f, 0.05f);
        Assert.Equal(0, inDone);
        Host.Run(0.3f, 0.05f);
        // The in-animation finishes between 0.3 and 0.6 seconds, leaving full scale and opacity,
        // and raycasts come back.
        Assert.Equal(1, inDone);
        Assert.Equal(Vector3.one, panel.transform.localScale);
        Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
        Assert.True(raycaster.enabled);

        panel.DoGameObjectDisable();
        // Animating out blocks raycasts again until the panel has shrunk to zero, turned itself
        // off and fired OnCompleteOut.
        Assert.False(raycaster.enabled);
        Host.Run(0.6f, 0.05f);
        Assert.Equal(1, outDone);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, panel.transform.localScale);
        Assert.True(raycaster.enabled);
        // The out-animation does not fire OnCompleteIn a second time.
        Assert.Equal(1, inDone);
    }

    [Fact]
    public void ComboCounterCountsUpInHalvesThenResetsAndFades()
    {
        PlayingDataManager data = Make<PlayingDataManager>();
        data.gameObject.SetActive(true);
        data.comboCounter = 10;
        UpdateComboCounterText combo = Make<UpdateComboCounterText>();
        combo.txt = combo.gameObject.AddComponent<Text>();
        combo.gameObject.SetActive(true);
        var shown = new List<string> { combo.txt.text };
        for (int i = 0; i < 4; i++)
        {
            Host.Run(0.1f, 0.05f);
            shown.Add(combo.txt.text);
        }
        // The display starts at half the counter, 10 / 2 = 5, and climbs to 10 within 0.4 seconds,
        // showing 5, 7, 8, 9 and 10.
        Assert.Equal(new[] { 5, 7, 8, 9, 10 }.Select(n => "<size=50>" + n + "</size> COMBO"), shown);
        Host.Run(2.2f, 0.05f);
        // After about two seconds the combo counter resets to 0, and the text then fades out
        // within 0.7 seconds.
        Assert.Equal(0, data.comboCounter);
        Host.Run(0.7f, 0.05f);
        Assert.Equal(0f, combo.txt.color.a, 3);
    }

    [Fact]
    public void FloatingFeedbackRisesAsAKillOrAMiss()
    {
        UpdateFloatingFeedbackText feedback = Make<UpdateFloatingFeedbackText>();
        feedback.txt = feedback.gameObject.AddComponent<Text>();
        feedback.gameObject.SetActive(true);
        feedback.Animate(true);
        Assert.Equal("+1 KILL", feedback.txt.text);
        Assert.Equal(Color.red, feedback.txt.color);
        Host.Run(0.5f, 0.05f);
        // The text rises 300 in about a second, evenly, so it is at 150 halfway through.
        Assert.Equal(150f, feedback.GetComponent<RectTransform>().anchoredPosition.y, 1);
        Host.Run(0.55f, 0.05f);
        Assert.Equal(300f, feedback.GetComponent<RectTransform>().anchoredPosition.y, 1);
        feedback.Animate(false);
        Assert.Equal("-1 MISS", feedback.txt.text);
        Assert.Equal(Color.blue, feedback.txt.color);
        // A miss restarts the rise from 0 in blue with its own text.
        Assert.Equal(0f, feedback.GetComponent<RectTransform>().anchoredPosition.y, 1);
    }

    [Fact]
    public void BasicsMovesBothCubesToTheirOffsetAndBack()
    {
        Basics basics = Make<Basics>();
        basics.cubeA = new GameObject("A").transform;
        basics.cubeB = new GameObject("B").transform;
        basics.cubeB.position = new Vector3(1, 0, 0);
        basics.gameObject.SetActive(true);
        // A zero-length frame lets the tweens start before timed frames move them.
        Host.Frame(0f);
        Host.Run(1f, 0.05f);
        // Both cubes move by the same (-2, 2, 0) offset in one second: A from the origin and B
        // from (1, 0, 0), then back by the next second.
        Assert.True(Vector3.Distance(new Vector3(-2, 2, 0), basics.cubeA.position) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(-1, 2, 0), basics.cubeB.position) < 0.01f);
        Host.Run(1f, 0.05f);
        Assert.True(basics.cubeA.position.magnitude < 0.01f);
    }

    [Fact]
    public void SequenceRunsItsPartsOnOneTimelineAndYoyosBack()
    {
        Sequences sample = Make<Sequences>();
        sample.target = new GameObject("Target").transform;
        sample.gameObject.SetActive(true);
        Host.Frame(0f);
        Host.Run(1f, 0.05f);
        // The X move spans the sequence's two seconds: OutQuad at half time is three quarters of 4.
        Assert.Equal(3f, sample.target.position.x, 2);
        // At one second the Y move is at 2 and the Y rotation at 135 degrees.
        Assert.Equal(2f, sample.target.position.y, 2);
        Assert.Equal(135f, sample.target.eulerAngles.y, 1);
        Host.Run(1f, 0.05f);
        // At two seconds the scale is down to 0.2 and the X move has reached its full 4.
        Assert.Equal(0.2f, sample.target.localScale.y, 2);
        Assert.Equal(4f, sample.target.position.x, 2);
        Host.Run(6.2f, 0.05f);
        // After the yoyo plays back, position, scale and rotation return to their starting values;
        // a w near 1 means almost no rotation.
        Assert.True(sample.target.position.magnitude < 0.01f);
        Assert.Equal(1f, sample.target.localScale.y, 3);
        Assert.True(Quaternion.Inverse(sample.target.rotation).w > 0.9999f);
    }
}
