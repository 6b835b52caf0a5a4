/*
 * These xUnit tests check small helpers by observing them from the outside. They cover a value
 * wrapper's change flag, a debug assert, and the screen and streaming-asset values the web-view
 * helper reports. They also check the level prefixes that the log extensions write, and how login,
 * jump point, order and watch list records look as XML. The XML tests share one
 * serialize-then-deserialize helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Brarator.Unity.Utils;
using TheInfiniteBlack.Library.Entities;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.Config;
using UnityEngine;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void ValueWrapperMarksChangesUntilFormatted()
    {
        var wrapper = new ValueWrapper<int>(5);
        // A new wrapper counts as changed, so its first formatting is never skipped.
        Assert.True(wrapper.HasValueChangedSinceLastToString);
        Assert.Equal("5", wrapper.ToString());
        Assert.False(wrapper.HasValueChangedSinceLastToString);
        wrapper.Value = 7;
        Assert.True(wrapper.HasValueChangedSinceLastToString);
        // The argument is a composite format string, so "{0:D3}" pads 7 to three digits, giving
        // "007".
        Assert.Equal("007", wrapper.ToString("{0:D3}"));
        Assert.False(wrapper.HasValueChangedSinceLastToString);
        // The wrapper converts implicitly to its wrapped type.
        int value = wrapper;
        Assert.Equal(7, value);
    }

    [Fact]
    public void DebugAssertThrowsOnlyOnAFalseCondition()
    {
        DebugUtils.Assert(true);
        // ThrowsAny passes for any exception type, so the test does not depend on which exception
        // the assert raises.
        Assert.ThrowsAny<Exception>(() => DebugUtils.Assert(false));
    }

    [Fact]
    public void WebViewHelperReadsTheScreenAndStreamingAssets()
    {
        int width = Screen.width, height = Screen.height;
        // The screen size is set, read into an array and restored before any assertion runs, so a
        // failing check cannot leave 800x600 behind for other tests.
        Screen.width = 800;
        Screen.height = 600;
        var read = new[] { UniWebViewHelper.screenWidth, UniWebViewHelper.screenHeight };
        Screen.width = width;
        Screen.height = height;
        Assert.Equal(new[] { 800, 600 }, read);
        Assert.Equal(1, UniWebViewHelper.screenScale);
        Assert.Equal(Application.streamingAssetsPath + "/page.html", UniWebViewHelper.streamingAssetURLForPath("page.html"));
    }

    [Fact]
    public void LogExtensionsWriteOneLineWithLevelAndSender()
    {
        using (var scene = new Scene())
        {
            var sender = scene.Add<UILabel>("hud");
            // Scene.Log returns the text written while the action ran, and the text is split into
            // one line per call.
            var log = Scene.Log(() =>
            {
                sender.LogI("info");
                sender.LogD("{0} ships", 3);
                sender.LogW("warning");
                sender.LogE(new InvalidOperationException("broken"));
            }).Split('\n');
            Assert.Equal("[I] hud (UILabel): info", log[0].TrimEnd());
            Assert.Equal("[D] hud (UILabel): 3 ships", log[1].TrimEnd());
            Assert.Equal("[W] hud (UILabel): warning", log[2].TrimEnd());
            // Only the prefix is compared, so any text after the exception message is ignored.
            Assert.StartsWith("[E] hud (UILabel): System.InvalidOperationException: broken", log[3]);
        }
    }

    /// <summary>
    /// The caller gets back both a deserialized copy and the raw XML, so a test can check the
    /// attribute names as well as the values.
    /// </summary>
    private static T RoundTrip<T>(T value, out string xml)
    {
        var serializer = new XmlSerializer(typeof(T));
        var writer = new StringWriter();
        serializer.Serialize(writer, value);
        xml = writer.ToString();
        return (T)serializer.Deserialize(new StringReader(xml));
    }

    [Fact]
    public void LoginInfoIsSavedWithoutPasswordAndReadBack()
    {
        var fresh = new LoginInfo();
        // A fresh LoginInfo reports -128 and -1 as its unset defaults.
        Assert.Equal(-128, fresh.shipClassInt);
        Assert.Equal(-1, fresh.serverIdInt);
        Assert.Equal((ShipClass)(-1), fresh.shipClass);

        var login = new LoginInfo { password = "secret", serverId = 3, shipClass = ShipClass.Frigate, universe = Universe.Rift, level = 2.5f };
        string xml;
        var read = RoundTrip(new UserInfo { userName = "pilot", loginInfo = new List<LoginInfo> { login } }, out xml);
        Assert.DoesNotContain("secret", xml);
        Assert.Contains("serverId=\"3\"", xml);
        Assert.Contains("shipClassId=\"2\"", xml);
        // The list is written under the element name loginInfos, not loginInfo.
        Assert.Contains("<loginInfos>", xml);
        var back = read.loginInfo[0];
        Assert.Equal("pilot", read.userName);
        Assert.Equal(ShipClass.Frigate, back.shipClass);
        Assert.Equal(3, back.serverId);
        Assert.Equal(Universe.Rift, back.universe);
        Assert.Null(back.password);
    }

    [Fact]
    public void JumpPointsAndOrdersUseTheirAttributeNames()
    {
        string xml;
        var jump = RoundTrip(new JumpPoint { universe = Universe.Rift, name = "home", x = -5, y = 127 }, out xml);
        // Universe is written by its enum name here, while ship class is written as a number.
        Assert.Contains("universeId=\"Rift\"", xml);
        Assert.Equal(-5, jump.x);
        Assert.Equal("home", jump.name);
        RoundTrip(new Order { id = "o1", token = "t", packageName = "p", sku = "s" }, out xml);
        Assert.Contains("orderId=\"o1\"", xml);
        Assert.Contains("stoken=\"t\"", xml);
        // Only the watch list round-trips through XML; the dictionary that holds it is filled in
        // directly.
        var watch = new AuctionHouseWatchListFile { watchLists = new Dictionary<sbyte, AuctionHouseWatchList>() };
        watch.watchLists[3] = RoundTrip(new AuctionHouseWatchList { serverId = 3, watchedAuctionIds = new List<int> { 7 } }, out xml);
        Assert.Equal(7, watch.watchLists[3].watchedAuctionIds[0]);
    }
}
