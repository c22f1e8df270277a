// Stand-in for the game: lizard graphics, limbs and cosmetics. Update and UpdateTailSegment count
// the branches they take, the looks each lizard is drawn with.
using System.Collections.Generic;

public class GraphicsModule(PhysicalObject owner)
{
    public PhysicalObject owner = owner;

    public virtual void Update() { }
}

public class LizardGraphics : GraphicsModule
{
    public class Cosmetics : List<LizardCosmetics.Template>
    {
        public int rerolls;

        public void Rerolling() => rerolls++;
    }

    public Lizard lizard = null!;
    public Cosmetics cosmetics = [];
    public bool quickRerolling, spriteMaskActive = true;
    public int tintCounter;
    public LizardLimb[] limbs = new LizardLimb[4];
    /// <summary>How often each look was drawn: 0-5 by Update, 6-7 by UpdateTailSegment.</summary>
    public int[] branches = new int[8];
    public float blink = 1f, breath = 0.5f, shine;

    public LizardGraphics(Lizard ow) : base(ow) =>
        On.LizardGraphics.ctorHooks.Chain<On.LizardGraphics.orig_ctor>((s, o) => s.orig_ctor(o), (h, o) => (s, w) => h(o, s, w))(this, ow);

    void orig_ctor(Lizard ow)
    {
        lizard = ow;
        var breed = ow.lizardParams;
        for (var i = 0; i < limbs.Length; i++)
            limbs[i] = new LizardLimb(this, ow.firstChunk, i, 2.5f * breed.limbSize, 0.7f, 0.99f, breed.limbSpeed, breed.limbQuickness, i % 2 == 1 ? limbs[i - 1] : null);
    }

    public override void Update() => (IL.LizardGraphics.UpdateHook.Compiled ?? (s => s.orig_Update()))(this);

    void orig_Update()
    {
        if (lizard.Template.type == CreatureTemplate.Type.RedLizard || lizard.dead) branches[0]++;
        if (!(lizard.Template.type == CreatureTemplate.Type.Salamander)) branches[1]++;
        if (LizardBreeds.IsBlue(owner as Creature) || lizard.dead) branches[2]++;
        if (LizardBreeds.IsBlue(owner as Creature) || lizard.dead) branches[3]++;
        if (lizard.Template.type == CreatureTemplate.Type.BlueLizard) branches[4]++;
        shine = breath * blink;
        if (LizardBreeds.IsBlue((object)lizard as Creature)) branches[5]++;
        UpdateTailSegment();
    }

    public void UpdateTailSegment() => (IL.LizardGraphics.UpdateTailSegmentHook.Compiled ?? (s => s.orig_UpdateTailSegment()))(this);

    void orig_UpdateTailSegment()
    {
        if (!(lizard.Template.type == CreatureTemplate.Type.Salamander)) branches[6]++;
        if (LizardBreeds.Is(owner as Creature, CreatureTemplate.Type.BlueLizard) || lizard.dead) branches[7]++;
    }
}

public class LizardLimb
{
    // A limb's own workings (its reach and grip) are not stood in for.
    public LizardLimb(GraphicsModule owner, BodyChunk connectionChunk, int num, float rad, float sfFric, float aFric,
        float huntSpeed, float quickness, LizardLimb? otherLimbInPair) =>
        On.LizardLimb.ctorHooks.Chain<On.LizardLimb.orig_ctor>((s, o, c, n, r, sf, a, h, q, p) => { },
            (hook, o) => (s, ow, c, n, r, sf, a, h, q, p) => hook(o, s, ow, c, n, r, sf, a, h, q, p))(
            this, owner, connectionChunk, num, rad, sfFric, aFric, huntSpeed, quickness, otherLimbInPair);
}

namespace LizardCosmetics
{
    public class Template(LizardGraphics lGraphics)
    {
        public LizardGraphics lGraphics = lGraphics;
        public int numberOfSprites;
    }
}

namespace RWCustom
{
    /// <summary>Holds the game's common helpers; the mod imports the namespace and calls none of them.</summary>
    public static class Custom;
}

namespace MoreSlugcats
{
    /// <summary>Holds the game's expansion content; the mod imports the namespace and uses none of it.</summary>
    public static class MoreSlugcatsEnums;
}
