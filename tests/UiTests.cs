using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : TestBase
{
    [Fact]
    public void MessageListPutsANewMessageOnTop()
    {
        GameObject prefab = Host.Prefab("Item");
        prefab.AddComponent<Text>();
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20);
        MessageListManager list = Make<MessageListManager>();
        list.prefab = prefab.transform;
        list.gameObject.SetActive(true);

        list.Add("first");
        list.Add("second", fromTop: true);

        Text[] items = ChildTexts(list.transform);
        Assert.Equal("second", items[0].text);
        Assert.Equal("first", items[1].text);
        Assert.Equal(40f, list.GetComponent<RectTransform>().sizeDelta.y);
    }
}
