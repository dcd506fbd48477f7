// Stand-in for BepInEx's log (the plugin loader is not rebuilt): a line to the console a message.
namespace BepInEx.Logging;

public class ManualLogSource(string sourceName)
{
    public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");

    public void LogError(object data) => Console.WriteLine($"[Error:{sourceName}] {data}");
}
