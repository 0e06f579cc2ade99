using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class BootTests
{
    private static int prefInt(string dataPath, string key)
    {
        var prefs = JObject.Parse(File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json")));
        return (int)prefs[key]["int"];
    }

    [Fact]
    public void StartLoadsConfigAndFirstSceneThenSecondStartKeepsProgress()
    {
        Host.Fresh();
        string data = Host.NewDataFolder();

        string first = Host.StartPlayer(data);
        Assert.Contains("player: config loaded True", first);
        Assert.Contains("player: reached scene Game", first);
        Assert.DoesNotContain("[Exception]", first);
        Assert.Equal(1, prefInt(data, "countOfStartingGame"));

        string second = Host.StartPlayer(data);
        Assert.Contains("player: reached scene Game", second);
        Assert.DoesNotContain("[Exception]", second);
        Assert.Equal(2, prefInt(data, "countOfStartingGame"));
    }
}
