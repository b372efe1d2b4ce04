/*
 * Drives player-facing UI features through menu pages and game state changes. Rich presence states
 * come from the current page, the lobby type and the number of local personas. Team art picks
 * materials by the lead's team and colour-blind mode when a level starts, and boost track tiles
 * pulse their emission in turn. Game design conditions and actions check whether an object's
 * entrant is human. The helpers build materials and tiles with known names, so results are checked
 * by material name.
 */
using Art;
using Engine;
using Engine.Achievements;
using Engine.GVDB;
using Engine.UI;
using GameDesign;
using Gameplay;
using Player;
using Systems;
using UnityEngine;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    public class PlayerUiTests : PlayerTest
    {
        [Fact]
        public void RichPresenceFollowsTheGameStateLobbyAndPages()
        {
            LevelLoadingContext level = LevelLoadingContext.Instance();
            Personas.NewLeadPersona(new PlatformID("1001"), null);
            MenuSystem menus = MenuSystem.Instance();

            // Outside a game the page decides the state. The home page gives InMenus, and the
            // local sign-in page gives InSoloSkirmish while there is a single persona.
            menus.Forward(HashUtils.HashString("MP_Home"));
            Assert.Equal(RichPresence.EState.InMenus, RichPresence.GetState());
            menus.Forward(UI.MP_Local_Play_Sign_In.c_pageId);
            Assert.Equal(RichPresence.EState.InSoloSkirmish, RichPresence.GetState());
            // Adding a second local persona makes the lobby page report InMultiplayerSkirmish.
            Personas.NewLocalPersona(new PlatformID("DEBUG"), null, -1);
            menus.Forward(HashUtils.HashString("MP_Lobby"));
            Assert.Equal(RichPresence.EState.InMultiplayerSkirmish, RichPresence.GetState());

            GameStateManager.Instance().TriggerToGame();
            ELobbyType[] lobbies = { ELobbyType.Event, ELobbyType.Ranked, ELobbyType.Local, ELobbyType.Tutorial, ELobbyType.Debug };
            RichPresence.EState[] states = new RichPresence.EState[lobbies.Length];
            // Inside a game the lobby type decides. Event, Ranked, Local and Tutorial each map to
            // their own state, and Debug to plain InGame.
            for (int i = 0; i < lobbies.Length; i++)
            {
                level.LobbyType = lobbies[i];
                states[i] = RichPresence.GetState();
            }
            Assert.Equal(new[] { RichPresence.EState.InSpecialEvent, RichPresence.EState.InRankedEvent,
                RichPresence.EState.InMultiplayerSkirmish, RichPresence.EState.InTutorial, RichPresence.EState.InGame }, states);

            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Finished);
            // With the game left and the menu system destroyed, nothing supplies a state and the
            // result is Undefined.
            Object.DestroyImmediate(menus);
            Assert.Equal(RichPresence.EState.Undefined, RichPresence.GetState());

            // A state with a translation gets the translated text. InGame has no translation here
            // and comes back as its enum name.
            Localisation.SetTranslation("lng_rich_presence_quick_play", "Quick Play");
            Assert.Equal("Quick Play", RichPresence.GetLocalisedStateString(RichPresence.EState.InQuickEvent));
            Assert.Equal("InGame", RichPresence.GetLocalisedStateString(RichPresence.EState.InGame));
        }

        /// <summary>
        /// A material with no shader is enough because these tests only compare names.
        /// </summary>
        private static Material NamedMaterial(string name)
        {
            Material material = new Material((Shader)null);
            material.name = name;
            return material;
        }

        /// <summary>
        /// Fills every slot with the prefix plus the index, e.g. friendly0, friendly1, so the name
        /// shows which slot was chosen.
        /// </summary>
        private static TeamMaterialSelector.MaterialTypes Materials(string prefix)
        {
            TeamMaterialSelector.MaterialTypes types = new TeamMaterialSelector.MaterialTypes();
            for (int i = 0; i < types.Count; i++)
            {
                types[i] = NamedMaterial(prefix + i);
            }
            return types;
        }

        /// <summary>
        /// Every tile starts with a material named track, so any other name shows that the animator
        /// replaced it.
        /// </summary>
        private static MeshRenderer Tile(string name, Transform parent)
        {
            GameObject tile = new GameObject(name);
            tile.transform.SetParent(parent);
            MeshRenderer renderer = tile.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = NamedMaterial("track");
            return renderer;
        }

        [Fact]
        public void WhenTheLevelStartsTheTeamArtTakesTheLocalTeamsColourBlindMaterial()
        {
            // The lead is on TeamA with colour-blind ModeB, which selects slot 2 from each
            // material set.
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
            lead.GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamA;
            lead.GetDAO<DAOPlayerOptions>().ColourBlindMode = DAOPlayerOptions.EColourBlindMode.ModeB;
            MeshRenderer[] renderers = new MeshRenderer[2];
            for (int i = 0; i < 2; i++)
            {
                renderers[i] = new GameObject("Flag" + i).AddComponent<MeshRenderer>();
                TeamMaterialSelector selector = renderers[i].gameObject.AddComponent<TeamMaterialSelector>();
                // Flag 0 is TeamA, the lead's team, and takes a friendly material; flag 1 is TeamB
                // and takes an enemy one.
                selector.SetTeamID((TeamManager.TeamID)i);
                selector.SetFriendlyMaterialTypes(Materials("friendly"));
                selector.SetEnemyMaterialTypes(Materials("enemy"));
            }
            GameObject boost = Inactive("Boost");
            MeshRenderer start = Tile("start", boost.transform);
            MeshRenderer tile = Tile("trackTile_flexibletrack_a_1", boost.transform);
            TrackBoostAnimator animator = boost.AddComponent<TrackBoostAnimator>();
            // The animator's team settings sit in a private field. They are read by reflection,
            // then marked valid and given TeamB and the enemy boost materials.
            object teamProperties = typeof(TrackBoostAnimator).GetField("m_teamProperties", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animator);
            Set(teamProperties, "m_valid", true, "m_teamId", TeamManager.TeamID.TeamB, "m_enemyMaterials", Materials("enemyBoost"));
            SetField(animator, "m_trackStartComponent", start.gameObject);
            boost.SetActive(true);

            GameStateManager.Instance().TriggerToGame();
            Assert.Equal(new[] { "friendly2", "enemy2" }, new[] { renderers[0].sharedMaterial.name, renderers[1].sharedMaterial.name });
            // The boost tiles change only on the next frame. Each gets its own instance of
            // enemyBoost2, so the two materials are distinct objects.
            RunFrames(1);
            Assert.Equal(new[] { "enemyBoost2 (Instance)", "enemyBoost2 (Instance)" }, new[] { start.sharedMaterial.name, tile.sharedMaterial.name });
            Assert.NotSame(start.sharedMaterial, tile.sharedMaterial);

            lead.GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamB;
            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Finished);
            GameStateManager.Instance().TriggerToGame();
            Assert.Equal("friendly2", renderers[0].sharedMaterial.name);
        }

        [Fact]
        public void TheBoostTilesPulseOneAfterAnother()
        {
            GameObject boost = Inactive("Boost");
            MeshRenderer start = Tile("start", boost.transform);
            MeshRenderer first = Tile("trackTile_flexibletrack_a_1", boost.transform);
            MeshRenderer second = Tile("trackTile_flexibletrack_a_2", boost.transform);
            Tile("kerb", boost.transform);
            TrackBoostAnimator animator = boost.AddComponent<TrackBoostAnimator>();
            TrackBoostAnimator.AnimStateLengths lengths = new TrackBoostAnimator.AnimStateLengths();
            // Every state length is 0.5 s. With m_offset at 0.5 and 75 frames making 1.25 s, the
            // start piece and the two tiles end up in different states.
            for (int i = 0; i < lengths.Count; i++)
            {
                lengths[i] = new GVDBType_Float(0.5f);
            }
            Set(animator, "m_emissiveAnimDuration", lengths, "m_offset", 0.5f, "m_trackStartComponent", start.gameObject, "m_maxEmissive", new Color(2f, 2f, 2f, 1f));
            boost.SetActive(true);

            // 1.25 s: the start piece is On, the first tile a quarter into TransitionOn, the second still Off.
            RunFrames(75);
            // Full emission equals the red channel of m_maxEmissive, 2. The first tile's value is
            // that scaled by CircEaseIn at 0.5.
            Assert.Equal(2f, start.material.GetColor("_EmissionColor").r, 3);
            Assert.Equal(2f * Tween.CircEaseIn(0.5f), first.material.GetColor("_EmissionColor").r, 3);
            Assert.Equal(0f, second.material.GetColor("_EmissionColor").r, 3);
        }

        [Fact]
        public void GameDesignAsksForHumansAndTriggersAchievementsOfLocalPlayersOnly()
        {
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
            Persona npc = Personas.NewLocalPersona(new PlatformID("npc"), null, 0);
            GDEntrantObject human = Spawn<GDEntrantObject>("Human", 0, Vector3.zero);
            GDEntrantObject ai = Spawn<GDEntrantObject>("AI", 0, Vector3.zero);
            human.Persona = lead;
            ai.Persona = npc;
            GDObject humanCar = Spawn("HumanCar", GDObjectType.Vehicle, Vector3.zero, human);
            GDObject aiCar = Spawn("AICar", GDObjectType.Vehicle, Vector3.zero, ai);
            // The condition tests the context's current target, and the action triggers the
            // bespoke FirstFlag achievement on that same target.
            GDConditionArray isHuman = Conditions(Asset<GDConditionObjectIsHumanPlayerControlled>("m_objectToTest", GDObjectSelectorSingle.CurrentTarget));
            AssetReference bespoke = Set(new AssetReference(), "m_referenceName", "FirstFlag");
            AchievementMonitor monitor = ScriptableObject.CreateInstance<AchievementMonitor>();
            GDActionArray trigger = Actions(Asset<GDActionTriggerAchievement>("m_monitorToTrigger", monitor, "m_bespokeAchievement", bespoke, "m_onObject", GDObjectSelectorAny.CurrentTarget));

            bool[] humanAnswers = new bool[2];
            GDObject[] cars = { humanCar, aiCar };
            // Each car in turn becomes the current target of the human car's context, and both the
            // condition and the trigger run for it. Only the human car passes, and only the lead
            // records an achievement.
            for (int i = 0; i < cars.Length; i++)
            {
                GDContext context = humanCar.Context;
                context.CurrentTarget = cars[i];
                humanAnswers[i] = isHuman.AreFulfilled(ref context);
                trigger.Execute(ref context);
            }

            Assert.Equal(new[] { true, false }, humanAnswers);
            Assert.Empty(AchievementSystem.Instance().GetTriggeredAchievements(npc));
            Assert.Equal("FirstFlag", Assert.Single(AchievementSystem.Instance().GetTriggeredAchievements(lead)).BespokeAchievementName);
        }
    }
}
