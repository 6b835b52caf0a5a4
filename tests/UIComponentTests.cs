using TheInfiniteBlack.Unity.UI;
using Xunit;

public class UIComponentTests
{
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
            Assert.False(child.activeInHierarchy);

            label.text = "cargo";
            Assert.False(child.activeInHierarchy);
            Scene.Frames();
            Assert.True(child.activeInHierarchy);

            label.text = string.Empty;
            Scene.Frames();
            Assert.False(child.activeInHierarchy);
        }
    }
}
