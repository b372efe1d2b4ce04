/*
 * Tests FX components and the actions that drive them: lookup by name, auto-stop timers and
 * hiding, animation parameters, and components switched on play and undone on stop. It also covers
 * particle cooldowns and prewarm, audio gating and parameters, UI audio, post-process screen
 * effects and pooled world FX. Helpers build each FX as a named child of an inactive object. Wake
 * then adds the GDObject and activates it, so everything initialises together, and Run executes an
 * action with that object as current. Frame counts are chosen around each timer: at 60 frames a
 * second, 18 frames is 0.3 s and 19 is about 0.317 s, either side of a 0.31 s timer.
 */
using Engine;
using Engine.Audio;
using Game;
using GameDesign;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDFXTests : GameDesignTest
    {
        /// <summary>
        /// Fields are set while the parent is still inactive, so the FX has them when it wakes.
        /// </summary>
        private static T FX<T>(GameObject parent, string name, params object[] fields) where T : GDFX
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return Set(go.AddComponent<T>(), fields);
        }

        /// <summary>
        /// Duration and start lifetime are written by field name; playOnAwake is off so only
        /// GDParticlesFX decides when to play.
        /// </summary>
        private static ParticleSystem Particles(GDParticlesFX fx, bool loop, float duration, float lifetime)
        {
            ParticleSystem particles = Set(fx.GetComponent<ParticleSystem>(), "m_duration", duration, "m_startLifetime", lifetime);
            particles.loop = loop;
            particles.playOnAwake = false;
            return particles;
        }

        /// <summary>
        /// The GDObject is added before activation, so its FX children are all in place when the
        /// object wakes.
        /// </summary>
        private static GDObject Wake(GameObject go)
        {
            GDObject obj = go.AddComponent<GDObject>();
            go.SetActive(true);
            return obj;
        }

        private static SoundEventDescription Sound(string name, bool loop, float duration)
        {
            // Loops are given no duration; one-shot sounds carry their own.
            return Set(new SoundEventDescription(), "m_eventName", name, "m_isALoop", loop, "m_duration", duration);
        }

        private static void Run(GDAction action, GDObject obj)
        {
            // Runs in the object's own context with that object as current, which
            // GDObjectSelectorAny.CurrentObject reads.
            GDContext context = obj.Context;
            context.CurrentObject = obj;
            action.Execute(ref context);
        }

        [Fact]
        public void AnObjectsFXAreFoundByNameStopOnTheirTimerAndHideOnceDone()
        {
            GameObject car = Inactive("Car");
            // Found by its m_name "Headlights", not by the child's name "Lamp"; it stops itself
            // after 0.31 s.
            GDLightFX headlights = FX<GDLightFX>(car, "Lamp", "m_name", "Headlights", "m_autoStop", true, "m_autoStopTimer", 0.31f);
            headlights.gameObject.layer = 8;
            // Has no m_name and is still found as "Sparks", its child's name.
            GDParticlesFX sparks = FX<GDParticlesFX>(car, "Sparks");
            Particles(sparks, false, 0.2f, 0.3f);
            GDParticlesFX smoke = FX<GDParticlesFX>(car, "Smoke", "m_playOnAwake", true);
            Particles(smoke, true, 1.0f, 1.0f);
            GDObject obj = Wake(car);

            Assert.Same(headlights, obj.GetFXComponent("Headlights"));
            Assert.Same(sparks, obj.GetFXComponent("Sparks"));
            // FX start hidden until they are played.
            Assert.False(headlights.gameObject.activeSelf || sparks.gameObject.activeSelf);

            headlights.Play();
            sparks.Play();
            // 18 frames is 0.3 s, short of the 0.31 s timer; one more frame passes it, and the
            // light is then off and hidden.
            RunFrames(18);
            Assert.True(headlights.Light.enabled && sparks.gameObject.activeSelf);
            RunFrames(1);
            Assert.False(headlights.Light.enabled || headlights.gameObject.activeSelf);

            // Sparks run for their 0.2 s duration plus 0.3 s particle lifetime: 29 frames is still
            // short of 0.5 s, and 31 frames is past it.
            RunFrames(10);
            Assert.True(sparks.gameObject.activeSelf);
            RunFrames(2);
            Assert.False(sparks.IsPlaying || sparks.gameObject.activeSelf);

            // Smoke played itself on wake through m_playOnAwake and loops, so only the stop action
            // ends it.
            Assert.True(smoke.IsPlaying);
            // m_clearFX stops the particles at once, and the object is hidden on the next frame.
            Run(Object.Instantiate(Asset<GDActionStopFX>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_FXList", Items<StringArray>("Smoke"), "m_clearFX", true)), obj);
            Assert.False(smoke.IsPlaying);
            RunFrames(1);
            Assert.False(smoke.gameObject.activeSelf);
        }

        [Fact]
        public void AnimationFXSetTheirParametersAndCountAsPlayingUntilBackInTheDefaultState()
        {
            GameObject door = Inactive("Door");
            // Play sets Open to true and forces the Swing state; Stop writes the stop parameter's
            // bool, left at false.
            GDAnimationFX fx = FX<GDAnimationFX>(door, "Hinge", "m_animationSpeed", 2.0f,
                "m_onPlayParameter", Set(new GDAnimationParameter(), "m_name", "Open", "m_type", GDAnimationParameter.EType.Bool, "m_boolValue", true),
                "m_setParameterOnStop", true, "m_onStopParameter", Set(new GDAnimationParameter(), "m_name", "Open", "m_type", GDAnimationParameter.EType.Bool),
                "m_forceStateOnPlay", true, "m_playStateName", "Base.Swing");
            GDObject obj = Wake(door);
            Animator animator = fx.Animator;
            int open = Animator.StringToHash("Open");

            fx.Play();
            Assert.True(animator.GetBool(open));
            Assert.Equal(Animator.StringToHash("Base.Swing"), animator.GetCurrentAnimatorStateInfo(0).fullPathHash);

            animator.SetBool(open, false);
            // A second Play while already playing leaves the parameter as the test set it.
            fx.Play();
            Assert.False(animator.GetBool(open));

            animator.SetBool(open, true);
            fx.Stop();
            Assert.False(animator.GetBool(open));
            // After Stop, the FX still counts as playing until the animator is back in its default
            // state; Clear ends that at once.
            Assert.True(fx.IsPlaying);
            fx.Clear();
            Assert.False(fx.IsPlaying);

            // Targets the FX by its child name "Hinge" and writes a float parameter.
            Run(Object.Instantiate(Asset<GDActionSetAnimationParameter>("m_FXList", Items<StringArray>("Hinge"),
                "m_parameter", Set(new GDAnimationParameter(), "m_name", "Angle", "m_type", GDAnimationParameter.EType.Float, "m_floatValue", 45.0f))), obj);
            Assert.Equal(45.0f, animator.GetFloat(Animator.StringToHash("Angle")));
        }

        [Fact]
        public void SwitchingFXChangeTheirTargetsOnPlayUndoThemOnStopAndRestoreOnReset()
        {
            GameObject gate = Inactive("Gate");
            // Collider and renderer start disabled, so Play can be seen enabling them and Stop
            // disabling them again.
            BoxCollider box = gate.AddComponent<BoxCollider>();
            box.enabled = false;
            Mesh closed = new Mesh();
            Mesh opened = new Mesh();
            gate.AddComponent<MeshFilter>().sharedMesh = closed;
            MeshRenderer renderer = gate.AddComponent<MeshRenderer>();
            renderer.enabled = false;
            GDColliderFX colliderFX = Set(gate.AddComponent<GDColliderFX>(), "m_colliders", Items<GDColliderArray>(box));
            GDMaterialFX materialFX = Set(gate.AddComponent<GDMaterialFX>(), "m_material", new Material((Shader)null));
            // The activation FX child starts active and Play hides it, the reverse of the other
            // FX.
            GDFX[] all = { colliderFX, gate.AddComponent<GDModelRendererFX>(), Set(gate.AddComponent<GDModelFX>(), "m_mesh", opened), materialFX, FX<GDObjectActivationFX>(gate, "Barrier") };
            gate.SetActive(true);
            // The renderer's own material, taken before any Play, is what Stop must put back.
            Material ownPaint = renderer.material;

            foreach (GDFX fx in all)
            {
                fx.Play();
            }
            Assert.True(box.enabled && renderer.enabled);
            Assert.Same(opened, gate.GetComponent<MeshFilter>().sharedMesh);
            // While playing, the renderer shows the material FX's material.
            Assert.Same(materialFX.Material, renderer.sharedMaterial);
            Assert.False(all[4].gameObject.activeSelf);


            foreach (GDFX fx in all)
            {
                fx.Stop();
            }
            Assert.False(box.enabled || renderer.enabled);
            Assert.Same(closed, gate.GetComponent<MeshFilter>().sharedMesh);
            Assert.Same(ownPaint, renderer.sharedMaterial);
            Assert.True(all[4].gameObject.activeSelf);

            // The box is enabled by hand before Play; ResetFX returns it to the disabled state it
            // was set up with and ends playing.
            box.enabled = true;
            colliderFX.Play();
            colliderFX.ResetFX();
            Assert.False(box.enabled || colliderFX.IsPlaying);
        }

        [Fact]
        public void ParticleFXLimitEmitsByTheirCooldownAndPrewarmWithoutShowing()
        {
            GameObject exhaust = Inactive("Exhaust");
            // A 0.5 s emit cooldown, so a second Emit inside it is dropped.
            GDParticlesFX fx = FX<GDParticlesFX>(exhaust, "Puff", "m_emitCooldown", 0.5f);
            ParticleSystem particles = Particles(fx, false, 1.0f, 1.0f);
            GDParticlesFX burst = FX<GDParticlesFX>(exhaust, "Burst");
            // Burst plays itself on wake and runs 0.2 s plus 0.2 s of lifetime, done well before
            // 31 frames.
            Particles(burst, false, 0.2f, 0.2f).playOnAwake = true;
            GDParticlesFX glow = FX<GDParticlesFX>(exhaust, "Glow", "m_manageVisibility", false);
            Particles(glow, true, 1.0f, 1.0f);
            exhaust.SetActive(true);

            // Prewarm keeps the object hidden; with m_manageVisibility off, Glow is not left
            // playing.
            fx.Prewarm();
            Assert.False(fx.gameObject.activeSelf);
            glow.Prewarm();
            Assert.False(glow.IsPlaying);

            RunFrames(31);
            Assert.False(burst.IsPlaying || burst.gameObject.activeSelf);

            // The second call falls inside the cooldown and adds nothing.
            fx.Emit(2);
            fx.Emit(2);
            Assert.Equal(2, particles.particleCount);
            // 31 frames passes the 0.5 s cooldown, so the EmitParams overload adds two more.
            RunFrames(31);
            fx.Emit(new ParticleSystem.EmitParams(), 2);
            Assert.Equal(4, particles.particleCount);
        }

        [Fact]
        public void AudioFXPlayOnTheOwnersEmitterOrTheirOwnWithinTheirGatesAndTakeTheirParameters()
        {
            GameObject truck = Inactive("Truck");
            // The owner's audio component, which FX without their own audio object play on.
            truck.AddComponent<GDAudioComponent>();
            GDAudioFX horn = FX<GDAudioFX>(truck, "Horn", "m_soundEvent", new SoundEvent(Sound("horn", true, 0.0f)));
            // Beep plays on its own standalone audio component in Dynamic mode, and at most once
            // at a time.
            GDAudioFX beep = FX<GDAudioFX>(truck, "Beep", "m_OwnAudioObject", true, "m_onlyOnceAtATime", true,
                "m_audioComponentModeIfStandalone", GDAudioComponent.EMode.Dynamic, "m_soundEvent", new SoundEvent(Sound("beep", false, 0.1f)));
            GDObject obj = Wake(truck);
            SoundParameterId rpm = Set(new SoundParameterId(), "m_name", "rpm");
            // After a frame, the horn is still hidden because it has not been played.
            RunFrames(1);
            Assert.False(horn.gameObject.activeSelf);

            horn.Play();
            Assert.True(obj.AudioComponent.IsLoopPlaying(horn.SoundEvent.Description));
            horn.Stop();
            // In front-end mode the horn does not play.
            AudioSystem.SetFrontEnd(true);
            horn.Play();
            AudioSystem.SetFrontEnd(false);
            Assert.False(horn.IsPlaying);

            beep.Play();
            // Beep's event is not on the owner's component, since beep has its own.
            Assert.False(obj.AudioComponent.IsEventPlaying(beep.SoundEvent.Description));
            // Naming "Beep" sends the value to that FX's standalone component, and with no name it
            // goes to the owner's; the third run has no parameter id, so rpm on Beep keeps 0.75.
            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 0.75f),
                "m_soundParameterId", rpm, "m_onFXAudioObject", "Beep"), obj);
            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 0.5f),
                "m_soundParameterId", rpm), obj);
            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 1.0f),
                "m_onFXAudioObject", "Beep"), obj);
            Assert.Equal(0.75f, beep.GetComponent<GDStandaloneAudioComponent>().GetParameter(rpm));
            Assert.Equal(0.5f, obj.AudioComponent.GetParameter(rpm));
            // 7 frames passes beep's 0.1 s duration, after which it has stopped and is hidden.
            RunFrames(7);
            Assert.False(beep.IsPlaying || beep.gameObject.activeSelf);

            // With skip 1 and counter 1, play is allowed on every second call: false, true, false.
            Set(beep, "m_skip", 1, "m_skipCounter", 1);
            Assert.Equal(new[] { false, true, false }, new[] { beep.isAllowedToPlay(), beep.isAllowedToPlay(), beep.isAllowedToPlay() });
            // A probability of 0 refuses every play.
            SetField(beep, "m_probability", 0.0f);
            Assert.False(beep.isAllowedToPlay());
        }

        [Fact]
        public void StopUiAudioStopsTheCachedEventsItNamesWhileEnabled()
        {
            // The UI cache is the shared game asset; its events are replaced for this test, and
            // one is looked up by the hash of its name.
            UiAudioEventCache cache = GameAssetSystem.GetAsset<UiAudioEventCache>();
            SetField(cache, "m_events", new[] { Sound("ui_whoosh", true, 0.0f) });
            SoundEvent whoosh = cache.GetSoundEvent(HashUtils.HashString("ui_whoosh"));
            // The unknown name finds no cached event, while the known one is stopped.
            GDActionStopUiAudio stop = Asset<GDActionStopUiAudio>("m_audioEventList", Items<StringArray>("ui_unknown", "ui_whoosh"));
            // The action stops events only while enabled; after OnDisable it leaves them playing.
            stop.OnEnable();
            GDObject obj = Spawn("Menu", 0, Vector3.zero);

            whoosh.Play();
            Run(stop, obj);
            Assert.False(whoosh.IsPlaying);

            whoosh.Play();
            stop.OnDisable();
            Run(stop, obj);
            Assert.True(whoosh.IsPlaying);
        }

        [Fact]
        public void PostProcessFXPlayTheScreenEffectOnTheirOwnerAfterTheDelayAtTheSpeed()
        {
            GameObject car = Inactive("Car");
            PostProcessScreenEffect blur = Asset<PostProcessScreenEffect>("m_duration", 0.5f);
            GDPostProcessScreenFX fx = FX<GDPostProcessScreenFX>(car, "Blur", "m_postProcessScreenEffect", blur,
                "m_postProcessScreenEffectOptions", new PostProcessScreenEffectProperties(0.1f, 2.0f));
            GDObject obj = Wake(car);

            // Shown from 0.1 s for 0.5 s at double speed, so until 0.35 s.
            fx.Play();
            // 5 frames is inside the delay, 19 frames is inside the showing time, and 23 frames,
            // about 0.383 s, is past the end.
            RunFrames(5);
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));
            RunFrames(14);
            Assert.True(obj.IsPostProcessScreenEffectShowing(blur));
            RunFrames(4);
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));

            fx.Play();
            RunFrames(7);
            // The stop action ends the effect early, 7 frames in.
            Run(Asset<GDActionStopPostProcessScreenEffect>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_postProcessScreenEffect", blur), obj);
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));
        }

        [Fact]
        public void PlayWorldFXPlaysCopiesOfThePrefabOnTheObjectsSnappedToTheGround()
        {
            GameObject prefab = Inactive("Burst");
            // The flames last 0.1 s plus 0.2 s of lifetime, so 20 frames later the copies are done
            // and hidden.
            Particles(FX<GDParticlesFX>(prefab, "Flames"), false, 0.1f, 0.2f);
            GDWorldFX burst = Asset<GDWorldFX>("m_FXPrefab", prefab, "m_scale", 2.0f);
            GDMovingPlatform ferry = Spawn<GDMovingPlatform>("Ferry", 0, Vector3.zero);
            // The deck is 20 wide with its top at y 0.5, so OnDeck at x 0 is over it and Ashore at
            // x 30 is not.
            ferry.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            GDEntrantObject player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            Spawn("OnDeck", GDObjectType.Vehicle, new Vector3(0, 1, 0), player);
            Spawn("Ashore", GDObjectType.Vehicle, new Vector3(30, 1, 0), player);
            // One copy is played for each object the player owns, snapped to the ground with 0.5
            // added to y.
            GDAction play = Asset<GDActionPlayWorldFX>("m_fx", burst, "m_onObject", GDObjectSelectorAny.OwnedObjects, "m_findGround", true, "m_additionalYOffset", 0.5f);
            Transform system = GDWorldFXSystem.Instance().transform;

            GDContext context = player.Context;
            play.Execute(ref context);

            // Deck top (0.5) plus the offset.
            GameObject onDeck = GDWorldFXSystem.Instance().GetPool(burst)[0].Root;
            GameObject ashore = GDWorldFXSystem.Instance().GetPool(burst)[1].Root;
            // There is no ground below Ashore, so it keeps its own y of 1 plus the 0.5 offset.
            AssertNear(new Vector3(30, 1.5f, 0), ashore.transform.position);
            Assert.True(onDeck.GetComponentsInChildren<GDParticlesFX>()[0].IsPlaying);
            // The copy on the deck moves with the platform, 5 along x.
            ferry.transform.position = new Vector3(5, 0, 0);
            AssertNear(new Vector3(5, 1, 0), onDeck.transform.position);

            RunFrames(20);
            Assert.False(onDeck.activeSelf || ashore.activeSelf);
            // Once done, the copy returns under the world FX system's transform.
            Assert.Same(system, onDeck.transform.parent);
            context.CurrentObject = ferry;
            // Adds one unit forward, relative to the current object, the ferry.
            SetField(play, "m_transform", Asset<GDTransform>("m_relativeTo", GDObjectSelectorSingle.CurrentObject, "m_localOffset", Vector3.forward));
            play.Execute(ref context);
            // The two finished copies are reused, so the pool does not grow.
            Assert.Equal(2, GDWorldFXSystem.Instance().GetPool(burst).Count);
            AssertNear(new Vector3(30, 1.5f, 1), ashore.transform.position);
        }

        [Fact]
        public void WorldFXPoolsTakeBackTheOldestCopyPlayOnlyTheNamedFXAndForceTheirStop()
        {
            GameObject prefab = Inactive("Beacon");
            FX<GDLightFX>(prefab, "Glow");
            Particles(FX<GDParticlesFX>(prefab, "Spark"), false, 1.0f, 1.0f);
            // A pool of two that plays only the "Glow" FX and forces a stop 0.2 s after play.
            GDWorldFX beacon = Asset<GDWorldFX>("m_FXPrefab", prefab, "m_poolSize", 2, "m_playAllGDFXOnPrefab", false, "m_playSpecificGDFX", Items<StringArray>("Glow"),
                "m_forceStop", true, "m_forceStopDuration", 0.2f);
            GDWorldFXSystem system = GDWorldFXSystem.Instance();

            // Three plays one frame apart; the third takes back the oldest copy, so pool entry 0
            // now stands at x 3.
            for (int x = 1; x <= 3; x++)
            {
                system.Play(beacon, new GenericTransform(new Vector3(x, 0, 0), Quaternion.identity, Vector3.one), null);
                RunFrames(1);
            }
            GameObject first = system.GetPool(beacon)[0].Root;
            AssertNear(new Vector3(3, 0, 0), first.transform.position);
            // Spark is not among the named FX, so it stays idle.
            Assert.False(first.GetComponentsInChildren<GDParticlesFX>()[0].IsPlaying);

            // Thirteen frames since the last play, about 0.217 s, passes the 0.2 s forced stop.
            RunFrames(12);
            Assert.False(first.activeSelf);
        }
    }
}
