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
        /// An FX on a new child of the (inactive) parent, with its fields set as in the inspector.
        /// </summary>
        private static T FX<T>(GameObject parent, string name, params object[] fields) where T : GDFX
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            T fx = go.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                SetField(fx, (string)fields[i], fields[i + 1]);
            }
            return fx;
        }

        /// <summary>
        /// The particle FX's system, started by the FX only, emitting 10 a second for the duration.
        /// </summary>
        private static ParticleSystem Particles(GDParticlesFX fx, bool loop, float duration, float lifetime)
        {
            ParticleSystem particles = fx.GetComponent<ParticleSystem>();
            particles.loop = loop;
            particles.playOnAwake = false;
            SetField(particles, "m_duration", duration);
            SetField(particles, "m_startLifetime", lifetime);
            return particles;
        }

        /// <summary>
        /// Wakes the object with its FX children as a game-design object.
        /// </summary>
        private static GDObject Wake(GameObject go)
        {
            GDObject obj = go.AddComponent<GDObject>();
            go.SetActive(true);
            return obj;
        }

        private static StringArray Names(params string[] names)
        {
            StringArray array = new StringArray(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                array[i] = names[i];
            }
            return array;
        }

        private static GDAnimationParameter Parameter(string name, GDAnimationParameter.EType type, object value)
        {
            GDAnimationParameter parameter = new GDAnimationParameter();
            SetField(parameter, "m_name", name);
            SetField(parameter, "m_type", type);
            SetField(parameter, value is bool ? "m_boolValue" : "m_floatValue", value);
            return parameter;
        }

        private static SoundEventDescription Sound(string name, bool loop, float duration)
        {
            SoundEventDescription description = new SoundEventDescription();
            SetField(description, "m_eventName", name);
            SetField(description, "m_isALoop", loop);
            SetField(description, "m_duration", duration);
            return description;
        }

        private static SoundParameterId SoundParameter(string name)
        {
            SoundParameterId id = new SoundParameterId();
            SetField(id, "m_name", name);
            return id;
        }

        private static void Run(GDAction action, GDObject obj)
        {
            GDContext context = obj.Context;
            context.CurrentObject = obj;
            action.Execute(ref context);
        }

        [Fact]
        public void AnObjectsFXAreFoundByNameStopOnTheirTimerAndHideOnceDone()
        {
            GameObject car = Inactive("Car");
            GDLightFX headlights = FX<GDLightFX>(car, "Lamp", "m_name", "Headlights", "m_autoStop", true, "m_autoStopTimer", 0.31f);
            GDParticlesFX sparks = FX<GDParticlesFX>(car, "Sparks");
            Particles(sparks, false, 0.2f, 0.3f);
            GDParticlesFX smoke = FX<GDParticlesFX>(car, "Smoke");
            Particles(smoke, true, 1.0f, 1.0f);
            GDObject obj = Wake(car);

            // A named FX is found by its name, one left with the placeholder by its object's name.
            Assert.Same(headlights, obj.GetFXComponent("Headlights"));
            Assert.Same(sparks, obj.GetFXComponent("Sparks"));
            Assert.Null(obj.GetFXComponent("Lamp"));
            Assert.False(sparks.gameObject.activeSelf);

            headlights.Play();
            sparks.Play();
            smoke.Play();
            Assert.True(headlights.Light.enabled && sparks.gameObject.activeSelf);

            // The module stops the headlights once their 0.31 s have passed.
            RunFrames(18);
            Assert.True(headlights.IsPlaying);
            RunFrames(1);
            Assert.False(headlights.IsPlaying);
            Assert.False(headlights.Light.enabled || headlights.gameObject.activeSelf);

            // The sparks emit for 0.2 s and live 0.3 s: their object hides when the last one dies.
            RunFrames(10);
            Assert.True(sparks.IsPlaying && sparks.gameObject.activeSelf);
            RunFrames(2);
            Assert.False(sparks.IsPlaying || sparks.gameObject.activeSelf);

            // Stopping the smoke with a clear kills its particles at once; it hides on the next frame.
            Assert.True(smoke.IsPlaying);
            Run(Object.Instantiate(Asset<GDActionStopFX>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_FXList", Names("Smoke"), "m_clearFX", true)), obj);
            Assert.False(smoke.IsPlaying);
            RunFrames(1);
            Assert.False(smoke.gameObject.activeSelf);
        }

        [Fact]
        public void PooledUpdatesIgnoreADuplicateSubscribeAndMayBeLeftFromInsideTheCall()
        {
            int counted = 0;
            int once = 0;
            int skipped = 0;
            System.Action count = () => counted++;
            System.Action skip = () => skipped++;
            System.Action runOnce = null;
            runOnce = () =>
            {
                once++;
                GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, runOnce);
                GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, skip);
            };
            GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, count);
            GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, count);
            GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, runOnce);
            GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, skip);

            RunFrames(3);
            Assert.Equal(3, counted);
            Assert.Equal(1, once);
            Assert.Equal(0, skipped);

            GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, count);
            RunFrames(1);
            Assert.Equal(3, counted);
        }

        [Fact]
        public void AnimationFXSetTheirParametersAndCountAsPlayingUntilBackInTheDefaultState()
        {
            GameObject door = Inactive("Door");
            GDAnimationFX fx = FX<GDAnimationFX>(door, "Hinge", "m_animationSpeed", 2.0f,
                "m_onPlayParameter", Parameter("Open", GDAnimationParameter.EType.Bool, true),
                "m_setParameterOnStop", true, "m_onStopParameter", Parameter("Open", GDAnimationParameter.EType.Bool, false),
                "m_forceStateOnPlay", true, "m_playStateName", "Base.Swing");
            GDObject obj = Wake(door);
            Animator animator = fx.Animator;
            int open = Animator.StringToHash("Open");

            fx.Play();
            Assert.True(animator.GetBool(open));
            Assert.Equal(2.0f, animator.speed);
            Assert.Equal(Animator.StringToHash("Base.Swing"), animator.GetCurrentAnimatorStateInfo(0).fullPathHash);

            // Without restart allowed, a second play leaves the playing animation alone.
            animator.SetBool(open, false);
            fx.Play();
            Assert.False(animator.GetBool(open));

            animator.SetBool(open, true);
            fx.Stop();
            Assert.False(animator.GetBool(open));
            Assert.True(fx.IsPlaying);
            fx.Clear();
            Assert.False(fx.IsPlaying);

            // The action hands its parameter to the FX named in its list.
            Run(Object.Instantiate(Asset<GDActionSetAnimationParameter>("m_FXList", Names("Hinge"),
                "m_parameter", Parameter("Angle", GDAnimationParameter.EType.Float, 45.0f))), obj);
            Assert.Equal(45.0f, animator.GetFloat(Animator.StringToHash("Angle")));
        }

        [Fact]
        public void SwitchingFXChangeTheirTargetsOnPlayUndoThemOnStopAndRestoreOnReset()
        {
            GameObject gate = Inactive("Gate");
            BoxCollider box = gate.AddComponent<BoxCollider>();
            box.enabled = false;
            GDColliderArray colliders = new GDColliderArray(1);
            colliders[0] = box;
            Mesh closed = new Mesh();
            Mesh opened = new Mesh();
            Material glow = new Material((Shader)null);
            glow.name = "Glow";
            Material paint = new Material((Shader)null);
            paint.name = "Paint";
            gate.AddComponent<MeshFilter>().sharedMesh = closed;
            MeshRenderer renderer = gate.AddComponent<MeshRenderer>();
            renderer.enabled = false;
            renderer.sharedMaterial = paint;
            GDColliderFX colliderFX = gate.AddComponent<GDColliderFX>();
            SetField(colliderFX, "m_colliders", colliders);
            GDModelRendererFX rendererFX = gate.AddComponent<GDModelRendererFX>();
            GDModelFX modelFX = gate.AddComponent<GDModelFX>();
            SetField(modelFX, "m_mesh", opened);
            GDMaterialFX materialFX = gate.AddComponent<GDMaterialFX>();
            SetField(materialFX, "m_material", glow);
            GDObjectActivationFX barrier = FX<GDObjectActivationFX>(gate, "Barrier");
            GDFX[] all = { colliderFX, rendererFX, modelFX, materialFX, barrier };
            gate.SetActive(true);
            Material ownPaint = renderer.material;

            foreach (GDFX fx in all)
            {
                fx.Play();
            }
            Assert.True(box.enabled && renderer.enabled);
            Assert.Same(opened, gate.GetComponent<MeshFilter>().sharedMesh);
            Assert.Same(materialFX.Material, renderer.material);
            Assert.Equal("Glow", materialFX.Material.name);
            Assert.NotSame(glow, materialFX.Material);
            Assert.False(barrier.gameObject.activeSelf);

            // Playing again changes nothing once played.
            box.enabled = false;
            colliderFX.Play();
            Assert.False(box.enabled);

            foreach (GDFX fx in all)
            {
                fx.Stop();
            }
            Assert.False(box.enabled || renderer.enabled);
            Assert.Same(closed, gate.GetComponent<MeshFilter>().sharedMesh);
            Assert.Same(ownPaint, renderer.material);
            Assert.True(barrier.gameObject.activeSelf);

            // A reset brings back what the FX found when it woke: Stop leaves the opposite of Play.
            box.enabled = true;
            colliderFX.Play();
            colliderFX.ResetFX();
            Assert.False(box.enabled || colliderFX.IsPlaying);
        }

        [Fact]
        public void LightFXStayHiddenOnTheDefaultLayerUntilPlayed()
        {
            GameObject lamp = Inactive("Lamp");
            GDLightFX flash = FX<GDLightFX>(lamp, "Flash");
            flash.gameObject.layer = 8;
            GDLightFX beacon = FX<GDLightFX>(lamp, "Beacon", "m_playOnAwake", true);
            lamp.SetActive(true);

            Assert.Equal(GDConstants.DefaultLayer, flash.gameObject.layer);
            Assert.False(flash.gameObject.activeSelf || flash.Light.enabled);
            flash.Emit(1);
            Assert.True(flash.gameObject.activeSelf && flash.Light.enabled && flash.IsPlaying);
            flash.ResetFX();
            Assert.False(flash.gameObject.activeSelf || flash.Light.enabled);

            // One that plays on awake lights at its start.
            Assert.False(beacon.IsPlaying);
            RunFrames(1);
            Assert.True(beacon.Light.enabled);
            Object.Destroy(beacon);
            RunFrames(1);
            Assert.False(beacon.Light.enabled);
        }

        [Fact]
        public void ParticleFXLimitEmitsByTheirCooldownAndPrewarmWithoutShowing()
        {
            GameObject exhaust = Inactive("Exhaust");
            GDParticlesFX fx = FX<GDParticlesFX>(exhaust, "Puff", "m_emitCooldown", 0.5f);
            ParticleSystem particles = Particles(fx, false, 1.0f, 1.0f);
            GDParticlesFX burst = FX<GDParticlesFX>(exhaust, "Burst");
            ParticleSystem burstParticles = Particles(burst, false, 0.2f, 0.2f);
            burstParticles.playOnAwake = true;
            exhaust.SetActive(true);

            fx.Prewarm();
            Assert.False(fx.gameObject.activeSelf);
            Assert.Equal(0, particles.particleCount);

            // A system that plays on awake is watched from the start and hidden once it has died.
            Assert.True(burst.IsPlaying && burst.gameObject.activeSelf);
            RunFrames(31);
            Assert.False(burst.IsPlaying || burst.gameObject.activeSelf);

            fx.Emit(2);
            fx.Emit(2);
            Assert.True(fx.gameObject.activeSelf);
            Assert.Equal(2, particles.particleCount);
            RunFrames(31);
            fx.Emit(new ParticleSystem.EmitParams(), 2);
            Assert.Equal(4, particles.particleCount);
        }

        /// <summary>
        /// A truck with an emitter, a looping horn played on it, and a beep that makes its own.
        /// </summary>
        private GDObject Truck(out GDAudioFX horn, out GDAudioFX beep)
        {
            GameObject truck = Inactive("Truck");
            truck.AddComponent<GDAudioComponent>();
            horn = FX<GDAudioFX>(truck, "Horn", "m_soundEvent", new SoundEvent(Sound("horn", true, 0.0f)));
            beep = FX<GDAudioFX>(truck, "Beep", "m_OwnAudioObject", true, "m_onlyOnceAtATime", true,
                "m_audioComponentModeIfStandalone", GDAudioComponent.EMode.Dynamic, "m_soundEvent", new SoundEvent(Sound("beep", false, 0.1f)));
            return Wake(truck);
        }

        [Fact]
        public void AudioFXPlayOnTheOwnersEmitterOrTheirOwnWithinTheirGates()
        {
            GDAudioFX horn;
            GDAudioFX beep;
            GDObject truck = Truck(out horn, out beep);
            RunFrames(1);
            // The horn has no emitter of its own: it goes quiet until played on the truck's.
            Assert.False(horn.gameObject.activeSelf);

            horn.Play();
            Assert.True(horn.IsPlaying && truck.AudioComponent.IsLoopPlaying(horn.SoundEvent.Description));
            horn.Stop();
            Assert.False(horn.IsPlaying);
            AudioSystem.SetFrontEnd(true);
            horn.Play();
            AudioSystem.SetFrontEnd(false);
            Assert.False(horn.IsPlaying);

            // The beep makes its own emitter, which switches its object off once the beep is over.
            beep.Play();
            GDStandaloneAudioComponent own = beep.GetComponent<GDStandaloneAudioComponent>();
            Assert.Equal(GDAudioComponent.EMode.Dynamic, own.Mode);
            Assert.True(beep.IsPlaying);
            Assert.False(truck.AudioComponent.IsEventPlaying(beep.SoundEvent.Description));
            RunFrames(7);
            Assert.False(beep.IsPlaying || beep.gameObject.activeSelf);

            // One play in two goes through with a skip of 1; none with a probability of 0.
            SetField(beep, "m_skip", 1);
            SetField(beep, "m_skipCounter", 1);
            Assert.Equal(new[] { false, true, false, true }, new[] { beep.isAllowedToPlay(), beep.isAllowedToPlay(), beep.isAllowedToPlay(), beep.isAllowedToPlay() });
            SetField(beep, "m_probability", 0.0f);
            Assert.False(beep.isAllowedToPlay());
        }

        [Fact]
        public void SoundParametersGoToTheNamedAudioFXEmitterElseTheObjects()
        {
            GDAudioFX horn;
            GDAudioFX beep;
            GDObject truck = Truck(out horn, out beep);
            SoundParameterId rpm = SoundParameter("rpm");
            beep.Play();
            GDStandaloneAudioComponent own = beep.GetComponent<GDStandaloneAudioComponent>();

            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 0.75f),
                "m_soundParameterId", rpm, "m_onFXAudioObject", "Beep"), truck);
            Assert.Equal(0.75f, own.GetParameter(rpm));
            Assert.Equal(0.0f, truck.AudioComponent.GetParameter(rpm));

            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 0.5f),
                "m_soundParameterId", rpm), truck);
            Assert.Equal(0.5f, truck.AudioComponent.GetParameter(rpm));
            Assert.Equal(0.75f, own.GetParameter(rpm));

            // A parameter with no name is ignored by the FX (and not passed on to the object).
            Run(Asset<GDActionUpdateSoundParameter>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_gdValueFloat", Asset<GDValue>("m_value", 1.0f),
                "m_onFXAudioObject", "Beep"), truck);
            Assert.Equal(0.5f, truck.AudioComponent.GetParameter(rpm));
        }

        [Fact]
        public void StopUiAudioStopsTheCachedEventsItNamesWhileEnabled()
        {
            UiAudioEventCache cache = GameAssetSystem.GetAsset<UiAudioEventCache>();
            SetField(cache, "m_events", new[] { Sound("ui_whoosh", true, 0.0f) });
            SoundEvent whoosh = cache.GetSoundEvent(HashUtils.HashString("ui_whoosh"));
            Assert.Same(whoosh, cache.GetSoundEvent(HashUtils.HashString("ui_whoosh")));
            GDActionStopUiAudio stop = Asset<GDActionStopUiAudio>("m_audioEventList", Names("ui_unknown", "ui_whoosh"));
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
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));
            RunFrames(7);
            Assert.True(obj.IsPostProcessScreenEffectShowing(blur));
            RunFrames(12);
            Assert.True(obj.IsPostProcessScreenEffectShowing(blur));
            RunFrames(4);
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));

            fx.Play();
            RunFrames(7);
            Run(Asset<GDActionStopPostProcessScreenEffect>("m_onObject", GDObjectSelectorAny.CurrentObject, "m_postProcessScreenEffect", blur), obj);
            Assert.False(obj.IsPostProcessScreenEffectShowing(blur));
        }

        [Fact]
        public void PlayWorldFXPlaysCopiesOfThePrefabOnTheObjectsSnappedToTheGround()
        {
            GameObject prefab = Inactive("Burst");
            Particles(FX<GDParticlesFX>(prefab, "Flames"), false, 0.1f, 0.2f);
            GDWorldFX burst = Asset<GDWorldFX>("m_FXPrefab", prefab, "m_scale", 2.0f);
            GDMovingPlatform ferry = Spawn<GDMovingPlatform>("Ferry", 0, Vector3.zero);
            ferry.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            GDEntrantObject player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            Spawn("OnDeck", GDObjectType.Vehicle, new Vector3(0, 1, 0), player);
            Spawn("Ashore", GDObjectType.Vehicle, new Vector3(30, 1, 0), player);
            GDAction play = Asset<GDActionPlayWorldFX>("m_fx", burst, "m_onObject", GDObjectSelectorAny.OwnedObjects, "m_findGround", true, "m_additionalYOffset", 0.5f);
            Transform system = GDWorldFXSystem.Instance().transform;

            GDContext context = player.Context;
            play.Execute(ref context);

            // On the deck: on its top (0.5) plus the offset, carried by the ferry; ashore: no ground.
            GameObject onDeck = GDWorldFXSystem.Instance().GetPool(burst)[0].Root;
            GameObject ashore = GDWorldFXSystem.Instance().GetPool(burst)[1].Root;
            AssertNear(new Vector3(0, 1, 0), onDeck.transform.position);
            Assert.Same(ferry.transform, onDeck.transform.parent);
            AssertNear(new Vector3(30, 1.5f, 0), ashore.transform.position);
            Assert.Same(system, ashore.transform.parent);
            AssertNear(new Vector3(2, 2, 2), ashore.transform.lossyScale);
            Assert.True(onDeck.GetComponentsInChildren<GDParticlesFX>()[0].IsPlaying);
            ferry.transform.position = new Vector3(5, 0, 0);
            AssertNear(new Vector3(5, 1, 0), onDeck.transform.position);

            // Once their particles are gone the copies are put away, and played again next time.
            RunFrames(20);
            Assert.False(onDeck.activeSelf || ashore.activeSelf);
            Assert.Same(system, onDeck.transform.parent);
            play.Execute(ref context);
            Assert.Equal(2, GDWorldFXSystem.Instance().GetPool(burst).Count);
            Assert.True(onDeck.activeSelf && ashore.activeSelf);
        }

        [Fact]
        public void WorldFXPoolsTakeBackTheOldestCopyPlayOnlyTheNamedFXAndForceTheirStop()
        {
            GameObject prefab = Inactive("Beacon");
            FX<GDLightFX>(prefab, "Glow");
            Particles(FX<GDParticlesFX>(prefab, "Spark"), false, 1.0f, 1.0f);
            GDWorldFX beacon = Asset<GDWorldFX>("m_FXPrefab", prefab, "m_poolSize", 2, "m_playAllGDFXOnPrefab", false, "m_playSpecificGDFX", Names("Glow"),
                "m_forceStop", true, "m_forceStopDuration", 0.2f);
            GDWorldFXSystem system = GDWorldFXSystem.Instance();

            for (int x = 1; x <= 3; x++)
            {
                system.Play(beacon, new GenericTransform(new Vector3(x, 0, 0), Quaternion.identity, Vector3.one), null);
                RunFrames(1);
            }
            Assert.Equal(2, system.GetPool(beacon).Count);
            GameObject first = system.GetPool(beacon)[0].Root;
            AssertNear(new Vector3(3, 0, 0), first.transform.position);
            Assert.True(first.GetComponentsInChildren<GDLightFX>()[0].IsPlaying);
            Assert.False(first.GetComponentsInChildren<GDParticlesFX>()[0].IsPlaying);

            RunFrames(12);
            Assert.False(first.GetComponentsInChildren<GDLightFX>()[0].IsPlaying);
            Assert.False(first.activeSelf);
        }
    }
}
