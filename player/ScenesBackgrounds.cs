// The background animations (prefabs named by the maps' m_GPBackground): each family's objects with the scripts
// that bind them, hooked to CMP_BGAnim. Art is blank, cameras and post-process effects draw nothing.
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Each background prefab is registered under its "_bga_" name. Engine.Asset receives the
    /// builder method.
    /// </summary>
    static void BackgroundAssets()
    {
        Resources.Register("_bga_desertrose", Engine.Asset(DesertRoseBGA));
        Resources.Register("_bga_ceonguk", Engine.Asset(CeongukBGA));
        Resources.Register("_bga_pa", Engine.Asset(PABGA));
        Resources.Register("_bga_invade", Engine.Asset(InvadeBGA));
        Resources.Register("_bga_dcwh", Engine.Asset(DCWHBGA));
        Resources.Register("_bga_sandwich", Engine.Asset(SandwichBGA));
        Resources.Register("_bga_forgetmenot", Engine.Asset(ForgetMeNotBGA));
        Resources.Register("_bga_80", Engine.Asset(BGA80));
        Resources.Register("_bga_spine", Engine.Asset(SpineBGA));
        Resources.Register("_bga_linerenderer", Engine.Asset(LineRendererBGA));
    }

    /// <summary>
    /// Adds a child object with an Animation that holds one clip, named "_anim_" plus the child's
    /// name, of the given length. playAutomatically is off, and the clip is also added under its
    /// own name so it can be played by that name.
    /// </summary>
    static Animation Anim(GameObject parent, string name, float length)
    {
        Animation a = Obj(name, parent).AddComponent<Animation>();
        a.playAutomatically = false;
        a.clip = Clip("_anim_" + name, length);
        a.AddClip(a.clip, a.clip.name);
        return a;
    }

    /// <summary>
    /// Adds a child object with a MeshFilter and a MeshRenderer. Each call creates its own Material
    /// with the additive particle shader, named after the child, so no two quads share a material.
    /// </summary>
    static MeshRenderer Quad(GameObject parent, string name)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<MeshFilter>();
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = name };
        return r;
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        return Obj(name, parent).AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// Wires the DesertRose scripts to one CMP_BGAnim: CBGA_DesertRose, the pause helper and the
    /// random animation all point to the same bga. Each animated part is its own child made by
    /// Anim.
    /// </summary>
    static GameObject DesertRoseBGA()
    {
        GameObject go = Obj("BGA_DesertRose");
        CMP_BGAnim bga = go.AddComponent<CMP_BGAnim>();
        CBGA_DesertRose d = go.AddComponent<CBGA_DesertRose>();
        d.bga = bga;
        d.particle = Particles(go, "Sand");
        // The sand particles start inactive.
        d.particle.gameObject.SetActive(false);
        d.add = Quad(go, "Add");
        d.addColor = new Color(1, 0.8f, 0.6f, 0.5f);
        d.character = Anim(go, "Character", 4);
        // The CAnim_PA on the Add quad gets the same quad and the same colour (1, 0.8, 0.6, 0.5)
        // that CBGA_DesertRose holds.
        CAnim_PA pa = d.add.gameObject.AddComponent<CAnim_PA>();
        pa.addQuad = d.add; pa.addColor = d.addColor;
        C4_Animation_Pause p = go.AddComponent<C4_Animation_Pause>();
        p.CMP_BGAnim = bga;
        // C4_Animation_Pause gets its own eight-second Rose clip as the animation it targets.
        p.targetAnimation = Anim(go, "Rose", 8);
        CRandom20_Anim r = go.AddComponent<CRandom20_Anim>();
        r.anim = bga;
        r.m_Animation = Anim(go, "Random20", 8);
        // Two petal emitters on their own children, handed to CRandom20_Anim.
        r.pa = Obj("PetalsA", go).AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        r.pb = Obj("PetalsB", go).AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        return go;
    }

    static GameObject CeongukBGA()
    {
        GameObject go = Obj("BGA_ceonguk");
        CBGA_ceonguk c = go.AddComponent<CBGA_ceonguk>();
        c.bga = go.AddComponent<CMP_BGAnim>();
        c.fragment = Anim(go, "Fragment", 4);
        c.thrunder = Anim(go, "Thunder", 2);
        return go;
    }

    static GameObject PABGA()
    {
        GameObject go = Obj("BGA_PA");
        CAnim_PA_particle p = go.AddComponent<CAnim_PA_particle>();
        p.bga = go.AddComponent<CMP_BGAnim>();
        p.paticle_system = Particles(go, "Particle");
        // The particle child starts inactive.
        p.paticle_system.gameObject.SetActive(false);
        return go;
    }

    /// <summary>
    /// The 16-second clip sits on the root's own Animation. playAutomatically is left unchanged
    /// here, unlike Anim, which turns it off.
    /// </summary>
    static GameObject InvadeBGA()
    {
        GameObject go = Obj("BGA_Invade");
        Animation anim = go.AddComponent<Animation>();
        anim.clip = Clip("_anim_invade", 16);
        anim.AddClip(anim.clip, anim.clip.name);
        go.AddComponent<CMP_BGAnim>();
        go.AddComponent<BGAInvade.BGAInvadeController>().shouldSpawnMissile = true;
        // The planet picture gets a RotateZ with speed 30.
        Picture(Obj("Planet", go), "planet").gameObject.AddComponent<BGAInvade.RotateZ>().speed = 30;
        GameObject invader = Obj("Invader", go, new Vector3(0, 300, 0));
        Picture(invader, "invader");
        // The invader sits 300 units up, moves with a SinMove of amplitude 50, and has an 800 by
        // 100 collider.
        invader.AddComponent<BGAInvade.SinMove>().amplty = 50;
        invader.AddComponent<BoxCollider2D>().size = new Vector2(800, 100);
        GameObject launcher = Obj("Launcher", go, new Vector3(0, -400, 0));
        IxriTroGOSpawnInOrder spawn = launcher.AddComponent<IxriTroGOSpawnInOrder>();
        // The launcher sits at y = -400 and spawns in order from two points 300 units to its left
        // and right, with a cache size of 4.
        spawn.spawnPositions = new[] { Obj("Left", launcher, new Vector3(-300, 0, 0)).transform, Obj("Right", launcher, new Vector3(300, 0, 0)).transform };
        spawn.cachSize = 4;
        spawn.prefabToSpawn = Engine.Asset(() =>
        {
            GameObject m = Obj("Missile");
            Picture(m, "missile");
            m.AddComponent<Missile>().speed = 600;
            // Each missile has speed 600, a kinematic Rigidbody2D and a 20 by 60 trigger collider,
            // so it reports overlaps without being pushed. It also carries a Smoke particle child.
            m.AddComponent<Rigidbody2D>().isKinematic = true;
            BoxCollider2D box = m.AddComponent<BoxCollider2D>();
            box.size = new Vector2(20, 60);
            box.isTrigger = true;
            Particles(m, "Smoke");
            return m;
        });
        return go;
    }

    static GameObject DCWHBGA()
    {
        GameObject go = Obj("BGA_DCWH");
        go.AddComponent<CMP_BGAnim>();
        go.AddComponent<DCWHInfiniteLoop_BGA_Controller>();
        GameObject cam = Obj("Camera", go);
        // The drawing camera gets orthographic size 540 and an OrthCamLerp that moves between two
        // camera setups.
        cam.AddComponent<Camera>().orthographicSize = 540;
        OrthCamLerp lerp = cam.AddComponent<OrthCamLerp>();
        lerp.startCam = Obj("StartCam", go, new Vector3(0, 0, -10)).AddComponent<Camera>();
        lerp.endCam = Obj("EndCam", go, new Vector3(0, 200, -10)).AddComponent<Camera>();
        // The start and end cameras only carry settings for the lerp. Both are disabled, at z =
        // -10, and the end one is 200 units higher. The curve runs straight from (0,0) to (1,1).
        lerp.startCam.enabled = lerp.endCam.enabled = false;
        lerp.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        cam.AddComponent<FocusPoint>().cameraFocus = Obj("Focus", go).transform;
        cam.AddComponent<IxriTroGeneralPostProcess>();
        RotatingCircularMesh ring = Obj("Ring", go).AddComponent<RotatingCircularMesh>();
        // The ring is given count 4 and scale (100, 100, 1), and spawns copies of a single Segment
        // prefab.
        ring.count = 4;
        ring.scale = new Vector3(100, 100, 1);
        ring.spawnGameObject = Engine.Asset(() => { GameObject s = Obj("Segment"); Picture(s, "segment"); return s; });
        return go;
    }

    static GameObject SandwichBGA()
    {
        GameObject go = Obj("BGA_Sandwich");
        CBGA_SandWich_Controller c = go.AddComponent<CBGA_SandWich_Controller>();
        c.bgaScript = go.AddComponent<CMP_BGAnim>();
        Obj("Camera", go).AddComponent<IxriTroGeneralPostProcess>();
        GameObject spectrum = Obj("Spectrum", go);
        CBGA_Sandwich s = spectrum.AddComponent<CBGA_Sandwich>();
        s.bars = new Transform[4];
        // Four bars on the Spectrum child at x = 0, 100, 200 and 300, handed to CBGA_Sandwich. The
        // controller's spectrum list holds only this one script.
        for (int i = 0; i < 4; i++) s.bars[i] = SR(spectrum, "Bar" + i, new Vector3(100 * i, 0, 0)).transform;
        c.audioSpectrumScripts = new[] { s };
        return go;
    }

    static GameObject ForgetMeNotBGA()
    {
        GameObject go = Obj("BGA_forgetMeNot");
        go.AddComponent<CMP_BGAnim>();
        go.AddComponent<CGBA_forgetMeNot>().lightRen = Quad(go, "Light");
        return go;
    }

    static GameObject BGA80()
    {
        GameObject go = Obj("BGA_80");
        go.AddComponent<CMP_BGAnim>();
        CBGA_80 b = go.AddComponent<CBGA_80>();
        b.bars = new Transform[4];
        // Same four bars as Sandwich, but directly on the root and handed to CBGA_80.
        for (int i = 0; i < 4; i++) b.bars[i] = SR(go, "Bar" + i, new Vector3(100 * i, 0, 0)).transform;
        return go;
    }

    static GameObject SpineBGA()
    {
        GameObject go = Obj("BGA_Spine");
        C4_SpineBGAPauseController c = go.AddComponent<C4_SpineBGAPauseController>();
        c.CMP_BGAnimScript = go.AddComponent<CMP_BGAnim>();
        // One Dancer skeleton for the pause controller.
        c.skeletons = new[] { Obj("Dancer", go).AddComponent<Spine.Unity.SkeletonAnimation>() };
        return go;
    }

    // The score graph: shown by the background's clip (bars) after the last note, drawn from the notes judged.
    static GameObject LineRendererBGA()
    {
        GameObject go = Obj("BGA_LineRenderer");
        CMP_BGAnim bga = go.AddComponent<CMP_BGAnim>();
        // The root Animation is owned by CMP_BGAnim and does not play on its own.
        bga.m_Animation = go.AddComponent<Animation>();
        bga.m_Animation.playAutomatically = false;
        // The 12-second clip is given, through Curve, the GameObject m_IsActive property of the
        // child path "Graph", with the values 0, 1, 9.4 and 9.5. Graph is created inactive below,
        // and this clip is how it becomes visible.
        bga.m_Animation.clip = Curve(Clip("_anim_linerenderer", 12), typeof(GameObject), "m_IsActive", 0, 1, 9.4f, 9.5f, "Graph");
        bga.m_Animation.AddClip(bga.m_Animation.clip, bga.m_Animation.clip.name);
        MeshRenderer graph = Quad(go, "Graph");
        // C4LineRenderer is given the quad's own material.
        graph.gameObject.AddComponent<C4LineRenderer>().mat = graph.sharedMaterial;
        graph.gameObject.AddComponent<C4LineRendererClient>();
        // The graph stays hidden until the background clip activates it.
        graph.gameObject.SetActive(false);
        return go;
    }
}
