// Stand-in for the Fisobs creature library: Content.Register joins each critob to the game through
// the game's On hooks (templates and relationships, realization, world-file names, sandbox unlocks
// with kill scores and icons).
using System;
using System.Collections.Generic;
using System.Linq;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using UnityEngine;
using Kind = CreatureTemplate.Relationship.Type;

namespace Fisobs.Core
{
    public sealed class SimpleIcon(string spriteName, Color color)
    {
        public readonly string SpriteName = spriteName;
        public readonly Color SpriteColor = color;
    }

    public static class Content
    {
        static readonly Dictionary<CreatureTemplate.Type, Critob> critobs = new();

        /// <summary>The registered critobs by their creature type.</summary>
        public static IReadOnlyDictionary<CreatureTemplate.Type, Critob> Critobs => critobs;

        public static void Register(params Critob[] content)
        {
            if (critobs.Count == 0) Hook();
            foreach (var critob in content)
            {
                critobs[critob.Type] = critob;
                MultiplayerUnlocks.CreatureUnlockList.AddRange(critob.Unlocks.Select(u => u.id));
            }
        }

        static void Hook()
        {
            On.StaticWorld.InitStaticWorld += orig =>
            {
                orig();
                foreach (var critob in critobs.Values) StaticWorld.creatureTemplates[critob.Type.Index] = critob.CreateTemplate();
                foreach (var critob in critobs.Values) critob.EstablishRelationships();
            };
            On.AbstractCreature.Realize += (orig, self) =>
            {
                if (!critobs.TryGetValue(self.creatureTemplate.type, out var critob))
                {
                    orig(self);
                    return;
                }
                self.state = critob.CreateState(self);
                self.realizedCreature = critob.CreateRealizedCreature(self);
                self.abstractAI.RealAI = critob.CreateRealizedAI(self);
            };
            On.WorldLoader.CreatureTypeFromString += (orig, name) =>
                critobs.Values.FirstOrDefault(c => c.WorldFileAliases().Contains(name, StringComparer.OrdinalIgnoreCase))?.Type ?? orig(name);
            On.MultiplayerUnlocks.DefaultKillScore += (orig, unlock) =>
                critobs.Values.SelectMany(c => c.Unlocks).Where(u => u.id == unlock).Select(u => (int?)u.score.Value).FirstOrDefault() ?? orig(unlock);
            On.CreatureSymbol.SymbolOfCreature += (orig, type) =>
                critobs.TryGetValue(type, out var critob) ? (critob.Icon.SpriteName, critob.Icon.SpriteColor) : orig(type);
        }
    }
}

namespace Fisobs.Creatures
{
    using Fisobs.Core;

    public abstract class Critob(CreatureTemplate.Type type)
    {
        public CreatureTemplate.Type Type { get; } = type;
        public SimpleIcon Icon { get; set; } = null!;
        public float LoadedPerformanceCost { get; set; }
        public SandboxPerformanceCost SandboxPerformanceCost { get; set; }
        public readonly List<(KillScore score, MultiplayerUnlocks.SandboxUnlockID id)> Unlocks = [];

        /// <summary>
        /// The parent and data arguments are dropped in this stub. Fisobs stores them with the
        /// unlock.
        /// </summary>
        public void RegisterUnlock(KillScore killScore, MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID? parent = null, int data = 0) =>
            Unlocks.Add((killScore, type));

        public abstract int ExpeditionScore();
        public abstract Color DevtoolsMapColor(AbstractCreature acrit);
        public abstract string DevtoolsMapName(AbstractCreature acrit);
        public abstract IEnumerable<string> WorldFileAliases();
        public abstract IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction();
        public abstract CreatureTemplate CreateTemplate();
        public abstract void EstablishRelationships();
        public abstract ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit);
        public abstract Creature CreateRealizedCreature(AbstractCreature acrit);
        public abstract CreatureState CreateState(AbstractCreature acrit);
        public abstract void LoadResources(RainWorld rainWorld);
        public abstract CreatureTemplate.Type ArenaFallback();
    }

    /// <summary>Sets the relationships of one creature type, in both directions.</summary>
    public sealed class Relationships(CreatureTemplate.Type type)
    {
        static void Set(CreatureTemplate.Type a, CreatureTemplate.Type b, Kind kind, float intensity) =>
            StaticWorld.EstablishRelationship(a, b, new(kind, intensity));

        public void Rivals(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Rivals, intensity);
        public void Ignores(CreatureTemplate.Type other) => Set(type, other, Kind.Ignores, 0f);
        public void Eats(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Eats, intensity);
        public void Fears(CreatureTemplate.Type other, float intensity = 1f) => Set(type, other, Kind.Afraid, intensity);
        public void FearedBy(CreatureTemplate.Type other, float intensity = 1f) => Set(other, type, Kind.Afraid, intensity);
        public void EatenBy(CreatureTemplate.Type other, float intensity = 1f) => Set(other, type, Kind.Eats, intensity);
        public void HasDynamicRelationship(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Dynamic, intensity);
        public void PlaysWith(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.PlaysWith, intensity);
        public void IsInPack(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Pack, intensity);
        public void UncomfortableAround(CreatureTemplate.Type other, float intensity = 1f) => Set(type, other, Kind.Uncomfortable, intensity);
    }
}

namespace Fisobs.Sandbox
{
    public readonly record struct KillScore(int Value, bool IsConfigurable)
    {
        /// <summary>A score that the player may change in the sandbox settings.</summary>
        public static KillScore Configurable(int value) => new(value, true);
    }

    public readonly record struct SandboxPerformanceCost(float Linear, float Exponential);
}

namespace Fisobs.Properties
{
    /// <summary>Holds the library's item properties; the mod imports the namespace and uses none of it.</summary>
    public static class PropertiesNamespace;
}
