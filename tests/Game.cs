using Tunnel;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The host's part, once for all tests, as in the example: TheFriend loads, the plug-in is enabled
/// (its log kept), and the game builds its static world.
/// </summary>
public sealed class Game
{
    public readonly TunnelPlugin plugin = new();
    public readonly string log;

    public Game() => log = Logged(() =>
    {
        TheFriend.CreatureTemplateType.RegisterValues();
        plugin.OnEnable();
        StaticWorld.InitStaticWorld();
    });

    /// <summary>What the mod logs (to the console) while the action runs.</summary>
    public static string Logged(Action action)
    {
        var console = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    /// <summary>A room of a new game in which the given sounds loaded.</summary>
    public static Room Room(bool water, params string[] sounds) => new(new World(new RainWorldGame(new SoundLoader(sounds))), water);

    public static Lizard Place(Room room, CreatureTemplate.Type type) => (Lizard)room.PlaceCreature(type, default).realizedCreature;

    public static void Run(Room room, int frames)
    {
        for (var i = 0; i < frames; i++) room.Update();
    }
}

/// <summary>Puts the unload test last, as it takes the mod out of the game.</summary>
public sealed class UnloadLast : ITestCaseOrderer
{
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
        testCases.OrderBy(t => t.TestMethod.Method.Name.StartsWith("Unload"));
}

[TestCaseOrderer("Tests.UnloadLast", "Tests")]
public sealed partial class ModTests(Game game) : IClassFixture<Game>
{
    [Fact]
    public void EnablingRegistersTheThreeCreaturesAndHooksWithoutErrors()
    {
        Assert.DoesNotContain("Error", game.log);
        Assert.Equal(["TunnelLizard", "MaleTunnelLizard", "BabyTunnelLizard"], Fisobs.Core.Content.Critobs.Keys.Select(t => t.value));
        Assert.Equal("TunnelLizard", StaticWorld.GetCreatureTemplate(CreatureTemplateType.TunnelLizard).name);
    }

    [Fact]
    public void UnloadRemovesTheCreatureTypesAndUnlocksAndCanRunTwice()
    {
        game.plugin.OnDisable();
        game.plugin.OnDisable();
        Assert.DoesNotContain(ExtEnum<CreatureTemplate.Type>.values.entries, e => e.Contains("TunnelLizard"));
        Assert.Empty(ExtEnum<MultiplayerUnlocks.SandboxUnlockID>.values.entries);
        Assert.Null(CreatureTemplateType.TunnelLizard);
        Assert.Null(SandboxUnlockID.BabyTunnelLizard);
    }
}
