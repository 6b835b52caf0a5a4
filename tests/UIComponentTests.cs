/*
 * Exercises the game's small UI components by building minimal object trees through Scene and
 * driving them with SendMessage input events, property changes and Scene.Frames. The assertions
 * check sprites, colours, depths, sizes and callback counts. Counter turns an action into an
 * EventDelegate list, so each test can count how often a component fires its callbacks. Several
 * tests set a value and check that it only shows after the next frame, which pins down which
 * components defer work to their update.
 */
using System.Collections.Generic;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;
using Xunit;

public class UIComponentTests
{
    private static readonly Color Red = new Color(1f, 0f, 0f, 1f);
    private static readonly Color Green = new Color(0f, 1f, 0f, 1f);
    private static readonly Color Blue = new Color(0f, 0f, 1f, 1f);

    /// <summary>
    /// Wraps the action in a one-entry EventDelegate list, so it can be assigned to any callback
    /// list field and counted.
    /// </summary>
    private static List<EventDelegate> Counter(System.Action count)
    {
        var list = new List<EventDelegate>();
        EventDelegate.Add(list, new EventDelegate.Callback(count));
        return list;
    }

    [Fact]
    public void LabelChildrenAreShownOnlyWhileTheLabelHasText()
    {
        using (var scene = new Scene())
        {
            var go = scene.Object("label");
            var label = go.AddComponent<UILabel>();
            var child = scene.Object("child", go.transform);
            go.AddComponent<UILabelDisableChildrenWhenEmpty>();
            Scene.Frames();
            // With no text, the child is hidden once a frame has run.
            Assert.False(child.activeInHierarchy);

            label.text = "cargo";
            // Setting text alone changes nothing. The child shows only after the next frame, and
            // it hides again a frame after the text is emptied.
            Assert.False(child.activeInHierarchy);
            Scene.Frames();
            Assert.True(child.activeInHierarchy);

            label.text = string.Empty;
            Scene.Frames();
            Assert.False(child.activeInHierarchy);
        }
    }

    [Fact]
    public void ButtonComponentSetsItsTargetsEnabledFlagOnClick()
    {
        using (var scene = new Scene())
        {
            var target = scene.Add<UILabel>("target");
            var button = scene.Add<UIButtonComponent>("button");
            // With no target set, a click must not log an exception.
            Assert.DoesNotContain("Exception", Scene.Log(() => button.gameObject.SendMessage("OnClick")));
            button.target = target;
            // The default action disables the target. Toggle then turns it back on, the next click
            // turns it off again, and Enable turns it on.
            button.gameObject.SendMessage("OnClick");
            Assert.False(target.enabled);
            button.action = UIButtonComponent.Action.Toggle;
            button.gameObject.SendMessage("OnClick");
            Assert.True(target.enabled);
            button.gameObject.SendMessage("OnClick");
            button.action = UIButtonComponent.Action.Enable;
            button.gameObject.SendMessage("OnClick");
            Assert.True(target.enabled);
        }
    }

    [Fact]
    public void OldSwitchTweensWhileActiveAndSnapsWhileInactive()
    {
        using (var scene = new Scene())
        {
            var go = scene.Object("switch");
            var knob = scene.Add<TweenPosition>("knob", go.transform);
            knob.enabled = false;
            knob.to = new Vector3(30f, 0f);
            knob.duration = 0.1f;
            var background = scene.Object("background", go.transform);
            var sprite = background.AddComponent<UISprite>();
            var colour = background.AddComponent<TweenColor>();
            colour.enabled = false;
            colour.from = Red;
            colour.to = Green;
            colour.duration = 0.1f;
            // The knob and background tweens start disabled, and the switch is wired to them here.
            var control = go.AddComponent<UISwitchControl_old>();
            control.knobTween = knob;
            control.backgroundTween = colour;
            var changes = 0;
            control.onChange = Counter(() => changes++);

            // Setting the value while active fires onChange once and starts the tweens, so the
            // knob has not yet reached its end. Four frames complete the 0.1 s tweens.
            control.value = true;
            Assert.Equal(1, changes);
            Assert.NotEqual(knob.to, knob.transform.localPosition);
            Scene.Frames(4);
            Assert.Equal(knob.to, knob.transform.localPosition);
            Assert.Equal(Green, sprite.color);

            // Setting the same value again fires nothing.
            control.value = true;
            Assert.Equal(1, changes);

            // While inactive, a change snaps the knob to its from position and the background to
            // its from colour at once, and it still fires onChange.
            go.SetActive(false);
            control.value = false;
            Assert.Equal(knob.from, knob.transform.localPosition);
            Assert.Equal(Red, sprite.color);
            Assert.Equal(2, changes);

            go.SetActive(true);
            // A click flips the value back to true.
            go.SendMessage("OnClick");
            Assert.True(control.value);
        }
    }

    [Fact]
    public void SwitchSnapsOnSetAndFadesOnClick()
    {
        using (var scene = new Scene())
        {
            // Built inactive so every reference is in place before the switch first runs;
            // initialState then chooses the starting side.
            var go = scene.Object("switch", null, false);
            go.AddComponent<UIWidget>().height = 40;
            var control = go.AddComponent<UISwitchControl>();
            var background = scene.Add<UISprite>("background", go.transform);
            background.pivot = Pivot.Left;
            background.width = 100;
            control.switchBackgroundTarget = background;
            control.switchTarget = scene.Add<UISprite>("knob", go.transform);
            control.onLabel = scene.Add<UILabel>("on", go.transform);
            control.offLabel = scene.Add<UILabel>("off", go.transform);
            control.switchPadding = 4;
            control.onBackgroundSprite = "green";
            control.offBackgroundSprite = "grey";
            control.transitionTime = 0.2f;
            control.initialState = true;
            var changes = 0;
            control.onChange = Counter(() => changes++);
            go.SetActive(true);

            Assert.True(control.value);
            // The knob is the 40-high widget less 4 padding on each side, so 32 high. When on, it
            // sits at 4 + 16 = 20.
            Assert.Equal(32, control.switchTarget.height);
            Assert.Equal(new Vector3(20f, 0f), control.switchTarget.transform.localPosition);

            control.SetOff();
            // Off places the knob at 100 - 4 - 16 = 80 against the left-pivoted background, which
            // is 100 wide. It swaps the sprite and labels at once, and SetOff fires no onChange.
            Assert.Equal(new Vector3(80f, 0f), control.switchTarget.transform.localPosition);
            Assert.Equal("grey", background.spriteName);
            Assert.True(control.offLabel.enabled);
            Assert.False(control.onLabel.enabled);
            Assert.Equal(0, changes);

            // A click fires onChange at once but animates over the 0.2 s transition. The
            // background sprite changes only after some frames, the off label fades to 0 and is
            // disabled, and the knob ends back at 20.
            go.SendMessage("OnClick");
            Assert.Equal(1, changes);
            Assert.Equal("grey", background.spriteName);
            Scene.Frames(4);
            Assert.Equal("green", background.spriteName);
            Assert.False(control.offLabel.enabled);
            Assert.Equal(0f, control.offLabel.alpha);
            Scene.Frames(4);
            Assert.Equal(1f, control.onLabel.alpha);
            Assert.Equal(new Vector3(20f, 0f), control.switchTarget.transform.localPosition);
            Assert.Equal(1, changes);

            // Disable and Enable turn the switch object's BoxCollider off and on.
            control.Disable();
            Assert.False(go.GetComponent<BoxCollider>().enabled);
            control.Enable();
            Assert.True(go.GetComponent<BoxCollider>().enabled);
        }
    }

    private static UISelectableButton SelectableButton(Scene scene, bool withToggle)
    {
        // Created inactive and activated only after every sprite name, label and callback list is
        // set; withToggle adds a UIToggle for the button to use.
        var go = scene.Object("button", null, false);
        var sprite = go.AddComponent<UISprite>();
        if (withToggle) go.AddComponent<UIToggle>();
        var button = go.AddComponent<UISelectableButton>();
        button.target = sprite;
        button.buttonLabel = scene.Add<UILabel>("label", go.transform);
        button.normalSprite = "normal";
        button.hoverSprite = "hover";
        button.pressedSprite = "pressed";
        button.selectedSprite = "selected";
        button.disabledSprite = "disabled";
        button.fontColorSelected = Green;
        button.onSelected = new List<EventDelegate>();
        button.onDeSelected = new List<EventDelegate>();
        go.SetActive(true);
        return button;
    }

    [Fact]
    public void SelectableButtonFollowsInputAndRunsSelectCallbacksOnRealMoves()
    {
        using (var scene = new Scene())
        {
            var button = SelectableButton(scene, false);
            int selected = 0, deselected = 0;
            button.onSelected = Counter(() => selected++);
            button.onDeSelected = Counter(() => deselected++);
            var go = button.gameObject;

            // Hover and press show their own sprites. A drag returns the state to Normal, yet the
            // click that follows still selects: it shows the selected sprite and label colour and
            // runs onSelected once.
            go.SendMessage("OnHover", true);
            Assert.Equal("hover", button.target.spriteName);
            go.SendMessage("OnPress", true);
            Assert.Equal("pressed", button.target.spriteName);
            go.SendMessage("OnDrag", new Vector2(0f, 5f));
            Assert.Equal(UISelectableButton.ButtonState.Normal, button.state);
            go.SendMessage("OnClick");
            Assert.Equal("selected", button.target.spriteName);
            Assert.Equal(Green, button.buttonLabel.color);
            Assert.Equal(1, selected);

            go.SendMessage("OnHover", false);
            // Clicking a selected button without toggleSelf keeps it selected and runs no
            // callback.
            go.SendMessage("OnClick");
            Assert.True(button.isSelected);

            // A disabled button shows its disabled sprite, turns its own component off and ignores
            // clicks; Enable brings back the normal sprite.
            button.DeSelect();
            Assert.Equal(1, deselected);
            button.Disable();
            Assert.Equal("disabled", button.target.spriteName);
            Assert.False(button.enabled);
            go.SendMessage("OnClick");
            Assert.Equal(1, selected);
            button.Enable();
            Assert.Equal("normal", button.target.spriteName);

            // SetState changes the state without running onSelected. With toggleSelf set, a click
            // on the selected button deselects it and runs onDeSelected.
            button.SetState(UISelectableButton.ButtonState.Selected);
            Assert.Equal(1, selected);
            button.toggleSelf = true;
            go.SendMessage("OnClick");
            Assert.Equal(2, deselected);
        }
    }

    [Fact]
    public void SelectableButtonWithAToggleMovesThroughIt()
    {
        using (var scene = new Scene())
        {
            var button = SelectableButton(scene, true);
            var selected = 0;
            button.onSelected = Counter(() => selected++);
            // With a toggle present, Select goes through it, so the toggle's value, isSelected and
            // onSelected all agree. DeSelect returns the state to Normal.
            button.Select();
            Assert.True(button.toggle.value);
            Assert.True(button.isSelected);
            Assert.Equal(1, selected);
            button.DeSelect();
            Assert.Equal(UISelectableButton.ButtonState.Normal, button.state);
        }
    }

    [Fact]
    public void LongPressTriggerTellsClicksFromLongPresses()
    {
        using (var scene = new Scene())
        {
            var trigger = scene.Add<UILongPressEventTrigger>("trigger");
            // A press held three frames counts as a click. A hold past the 0.5 s delay fires
            // onLongPress while still held, at some point between 12 and 22 frames.
            trigger.longPressDelay = 0.5f;
            int clicks = 0, longPresses = 0;
            trigger.onClick = Counter(() => clicks++);
            trigger.onLongPress = Counter(() => longPresses++);
            var go = trigger.gameObject;

            go.SendMessage("OnPress", true);
            Scene.Frames(3);
            go.SendMessage("OnPress", false);
            Assert.Equal(1, clicks);

            go.SendMessage("OnPress", true);
            Scene.Frames(12);
            Assert.Equal(0, longPresses);
            Scene.Frames(10);
            Assert.Equal(1, longPresses);
            // The release after a long press is not a click, while the quick press that follows
            // is, giving two clicks and one long press.
            go.SendMessage("OnPress", false);
            go.SendMessage("OnPress", true);
            go.SendMessage("OnPress", false);
            Assert.Equal(1, longPresses);
            Assert.Equal(2, clicks);
        }
    }

    [Fact]
    public void NotifyOnSelectRunsTheListForTheSelection()
    {
        using (var scene = new Scene())
        {
            var notify = scene.Add<UINotifyOnSelect>("notify");
            int selects = 0, deselects = 0;
            notify.onSelect = Counter(() => selects++);
            notify.onDeSelect = Counter(() => deselects++);
            // OnSelect(true) runs onSelect and OnSelect(false) runs onDeSelect, each once.
            notify.gameObject.SendMessage("OnSelect", true);
            notify.gameObject.SendMessage("OnSelect", false);
            Assert.Equal(1, selects);
            Assert.Equal(1, deselects);
        }
    }

    [Fact]
    public void PanelDepthGroupRebasesItsGroupIncludingInactivePanels()
    {
        using (var scene = new Scene())
        {
            var controller = scene.Add<UIPanelDepthGroupController>("root");
            controller.group = "hud";
            UIPanelDepthGroup Member(string group, int offset, bool active)
            {
                var go = scene.Object(group + offset, controller.transform, active);
                go.AddComponent<UIPanel>().depth = 7;
                var member = go.AddComponent<UIPanelDepthGroup>();
                member.group = group;
                member.offsetFromBase = offset;
                return member;
            }
            var first = Member("hud", 2, true);
            var hidden = Member("hud", 5, false);
            var other = Member("menu", 1, true);
            // Each panel in the controller's group, inactive ones included, gets base 10 plus its
            // offset, so 12 and 15. The menu panel keeps its depth of 7.
            controller.UpdatePanelDepths(10);
            Assert.Equal(12, first.GetComponent<UIPanel>().depth);
            Assert.Equal(15, hidden.GetComponent<UIPanel>().depth);
            Assert.Equal(7, other.GetComponent<UIPanel>().depth);
        }
    }

    [Fact]
    public void WidgetDepthGroupSetsDepthsOnEnable()
    {
        using (var scene = new Scene())
        {
            var go = scene.Object("root", null, false);
            var widget = go.AddComponent<UIWidget>();
            var controller = go.AddComponent<UIWidgetDepthGroupController>();
            controller.groupId = 1;
            controller.baseDepth = 20;
            UIWidget Member(int group, int offset)
            {
                var member = scene.Add<UIWidget>("member", go.transform);
                var depthGroup = member.gameObject.AddComponent<UIWidgetDepthGroup>();
                depthGroup.groupId = group;
                depthGroup.offsetFromBase = offset;
                return member;
            }
            var inGroup = Member(1, 3);
            var outside = Member(2, 3);
            // Activation sets the controller's own widget to baseDepth 20 and group 1 members to
            // 20 + 3. The group 2 member keeps depth 0.
            go.SetActive(true);
            Assert.Equal(20, widget.depth);
            Assert.Equal(23, inGroup.depth);
            Assert.Equal(0, outside.depth);
        }
    }

    [Fact]
    public void SizeGroupMatchesMembersToTheBaseWidget()
    {
        using (var scene = new Scene())
        {
            var go = scene.Object("root", null, false);
            var baseWidget = go.AddComponent<UIWidget>();
            baseWidget.width = 200;
            baseWidget.height = 50;
            var controller = go.AddComponent<UIWidgetSizeGroupController>();
            controller.groupId = 1;
            UIWidgetSizeGroup Member(UIWidgetSizeGroup.SizeMatchOptions match)
            {
                var member = scene.Object("member", go.transform).AddComponent<UIWidgetSizeGroup>();
                member.groupId = 1;
                member.match = match;
                member.widthOffset = -10;
                member.heightOffset = 6;
                return member;
            }
            var widthOnly = Member(UIWidgetSizeGroup.SizeMatchOptions.WidthOnly);
            var both = Member(UIWidgetSizeGroup.SizeMatchOptions.WidthAndHeight);
            go.SetActive(true);
            // On enable, the controller reads baseWidth from its widget, which is 200.
            Assert.Equal(200, controller.baseWidth);

            // Members take the base size plus offset in the dimensions they match. Width becomes
            // 200 - 10 = 190 for both, and height becomes 50 + 6 = 56 only where height is
            // matched. The width-only member keeps its 100.
            controller.UpdateGroupNow();
            Assert.Equal(190, widthOnly.width);
            Assert.Equal(100, widthOnly.height);
            Assert.Equal(56, both.height);

            // Setting updateGroup defers the work to the next frame, which gives members 300 - 10
            // = 290 and sets the base widget to 300 as well.
            controller.baseWidth = 300;
            controller.updateGroup = true;
            Assert.Equal(190, both.width);
            Scene.Frames();
            Assert.Equal(290, both.width);
            Assert.Equal(300, baseWidget.width);

            var sprite = scene.Add<UISprite>("sprite", go.transform);
            sprite.atlas = go.AddComponent<UIAtlas>();
            sprite.atlas.spriteList.Add(new UISpriteData { name = "frame", width = 64, height = 32 });
            sprite.spriteName = "frame";
            sprite.gameObject.AddComponent<UIWidgetSizeGroup>().groupId = 1;
            // With makePixelPerfect, the sprite member takes its atlas size of 64 by 32 in place
            // of base size plus offset.
            controller.makePixelPerfect = true;
            controller.UpdateGroupNow();
            Assert.Equal(64, sprite.width);
            Assert.Equal(32, sprite.height);
        }
    }

    [Fact]
    public void LabelColourGroupColoursItsGroupAtTheNextUpdate()
    {
        using (var scene = new Scene())
        {
            var controller = scene.Add<UILabelColorGroupController>("root");
            UILabel Member(int group)
            {
                var label = scene.Add<UILabel>("label", controller.transform);
                label.gameObject.AddComponent<UILabelColorGroup>().groupId = group;
                return label;
            }
            var inGroup = Member(2);
            var outside = Member(3);
            var white = outside.color;
            // SetColor takes effect only at the next update, and only on labels in group 2.
            controller.SetColor(2, Red);
            Assert.Equal(white, inGroup.color);
            Scene.Frames();
            Assert.Equal(Red, inGroup.color);
            Assert.Equal(white, outside.color);
        }
    }

    [Fact]
    public void SpriteColourGroupColoursAtOnceOrOverItsDuration()
    {
        using (var scene = new Scene())
        {
            var go = scene.Object("button", null, false);
            go.AddComponent<BoxCollider>();
            var controller = go.AddComponent<UISpriteColorGroupController>();
            var listener = go.AddComponent<UISpriteColorGroupControllerEventListener>();
            listener.groupId = 4;
            listener.duration = 0f;
            listener.hover = Green;
            listener.pressed = Red;
            listener.disabled = Blue;
            var sprite = scene.Add<UISprite>("sprite", go.transform);
            sprite.gameObject.AddComponent<UISpriteColorGroup>().groupId = 4;
            go.SetActive(true);

            // A 0.1 s duration fades the group over frames, and four frames reach the target.
            controller.SetColor(4, 0.1f, Red);
            Assert.NotEqual(Red, sprite.color);
            Scene.Frames(4);
            Assert.Equal(Red, sprite.color);

            // The listener's duration is 0, so hover colours at once.
            go.SendMessage("OnHover", true);
            Assert.Equal(Green, sprite.color);
            // A press with no UICamera.currentTouch leaves the colour unchanged. With a touch set,
            // the press shows the pressed colour and release returns to normal. currentTouch is
            // static, so it is cleared again afterwards.
            go.SendMessage("OnPress", true);
            Assert.Equal(Green, sprite.color);
            UICamera.currentTouch = new UICamera.MouseOrTouch();
            go.SendMessage("OnPress", true);
            Assert.Equal(Red, sprite.color);
            go.SendMessage("OnPress", false);
            Assert.Equal(listener.normal, sprite.color);
            UICamera.currentTouch = null;

            // Turning isEnabled off shows the disabled colour, and turning it back on restores
            // normal.
            listener.isEnabled = false;
            Assert.False(listener.isEnabled);
            Assert.Equal(Blue, sprite.color);
            listener.isEnabled = true;
            Assert.Equal(listener.normal, sprite.color);
            // A listener with no controller must take press and hover without logging an
            // exception.
            var lone = scene.Add<UISpriteColorGroupControllerEventListener>("lone");
            Assert.DoesNotContain("Exception", Scene.Log(() => { lone.gameObject.SendMessage("OnPress", true); lone.gameObject.SendMessage("OnHover", true); }));
            // While pressed, losing hover keeps the pressed colour.
            listener.SetPressed(true, true);
            go.SendMessage("OnHover", false);
            Assert.Equal(Red, sprite.color);
            listener.SetPressed(false, false);
            // Turning the listener component off restores the normal colour, even after the group
            // was set to green.
            controller.SetColor(4, Green);
            listener.enabled = false;
            Assert.Equal(listener.normal, sprite.color);
        }
    }

    [Fact]
    public void SpriteAnimationStepsAtItsRateAndStopsAtTheWrapWithoutLoop()
    {
        using (var scene = new Scene())
        {
            // Plays the three frames at 10 per second for 45 engine frames and records each change
            // of sprite name.
            List<string> Play(bool loop)
            {
                var sprite = scene.Add<UISprite>("sprite");
                var animation = sprite.gameObject.AddComponent<SBUISimpleSpriteAnimation>();
                animation.spriteFrames = new[] { "a", "b", "c" };
                animation.framesPerSecond = 10;
                animation.playOnStart = true;
                animation.loop = loop;
                var shown = new List<string>();
                for (var i = 0; i < 45; i++)
                {
                    Scene.Frames();
                    if (sprite.spriteName != null && (shown.Count == 0 || shown[shown.Count - 1] != sprite.spriteName)) shown.Add(sprite.spriteName);
                }
                Assert.Equal(loop, animation.isPlaying);
                return shown;
            }
            // With looping, the names cycle b, c, a from the first recorded change and playback
            // stays on. Without looping, only b and c are seen and playback stops at the wrap.
            Assert.Equal(new[] { "b", "c", "a", "b", "c", "a", "b", "c" }, Play(true).GetRange(0, 8));
            Assert.Equal(new[] { "b", "c" }, Play(false));
        }
    }
}
