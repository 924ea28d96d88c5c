/*
 * Keeps one persistent GameObject that owns a set of AudioSource components and decides which
 * named clips the SoundManager holds at any time. The static Instance getter finds or creates that
 * object, and on creation adds nine AudioSources. Awake requests the shared clips plus Logo and
 * keeps the object alive across scene loads. Start hooks the scene switcher's events so that, when
 * a load begins, the previous scene's clips are removed, and once the level is loaded, the new
 * scene's clips are added, for Mission in timed batches. OnDestroy detaches those handlers again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This Class shall work as a singleton instance container, which can hold multiple AudioSources.
/// </summary>

public class AudioSources : MonoBehaviour
{
    /// <summary>
    /// Index into audioSources of the player for sound effects and UI sounds.
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// Value 1 selects the second element of audioSources; with the default array of
        /// AUDIO_SOURCE_COUNT (9) entries, valid indexes run from 0 to 8.
        /// </summary>
        UiEffectsSource = 1
    }

    /// <summary>
    /// Filled by AddDefaultAudioSources only when Instance has to create the GameObject; an
    /// AudioSources component found already in the scene keeps whatever array was serialized on it.
    /// </summary>
    public AudioSource[] audioSources;
    /// <summary>
    /// Cached result of the Instance getter. Awake does not set it, so a component placed in a
    /// scene is cached only once something reads Instance. Unity's overloaded == treats a destroyed
    /// component as null, so after destruction the next read searches again.
    /// </summary>
    private static AudioSources mInstance;
    /// <summary>
    /// Length of the array AddDefaultAudioSources creates; it is read only there.
    /// </summary>
    private static int AUDIO_SOURCE_COUNT = 9;

    public static AudioSources Instance
    {
        get
        {
            if (mInstance == null)
            {
                // GameObject.Find matches by name and returns only active objects, so an inactive
                // object named "AudioSource" is not found and a second one is created. The name
                // searched here must stay equal to the name given to the new object below, or
                // every cache miss would build another object.
                var infoClass = GameObject.Find("AudioSource");
                // When an object with that name exists, its own AudioSources component is taken as
                // is, without adding default sources; only when none exists is a new object built.
                if (infoClass == null)
                {
                    infoClass = new GameObject("AudioSource");
                    // AddComponent on this active new object runs Awake before it returns, so the
                    // common clips and Logo are requested and DontDestroyOnLoad is applied before
                    // mInstance is assigned and before the nine sources exist; Start is not called
                    // until later.
                    mInstance = infoClass.AddComponent<AudioSources>();
                    // Only the freshly created object gets default sources; calling
                    // AddDefaultAudioSources a second time would add another nine components,
                    // since AddComponent adds a new one on each call.
                    mInstance.AddDefaultAudioSources();
                }
                else
                    mInstance = infoClass.transform.GetComponent<AudioSources>();
            }

            // After the first successful lookup no further Find calls happen while the cached
            // component stays alive.
            return mInstance;
        }
    }

    /// <summary>
    /// Replaces audioSources with a fresh array of AUDIO_SOURCE_COUNT entries and fills each slot
    /// with a new AudioSource on this same GameObject, so with the count of 9 the object ends up
    /// with sources at indexes 0 to 8.
    /// </summary>
    private void AddDefaultAudioSources()
    {
        audioSources = new AudioSource[AUDIO_SOURCE_COUNT];
        for (int count = 0; count < audioSources.Length; count++)
        {
            audioSources[count] = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Requests the two clips shared by every scene. StartCoroutine runs a coroutine synchronously
    /// up to its first yield, so both requests complete inside Awake; the trailing yield only lets
    /// the coroutine finish on the next frame.
    /// </summary>
    IEnumerator LoadCommonAudioData()
    {
        SoundManager.Instance.LoadAudioClipToList("music_level_up");
        SoundManager.Instance.LoadAudioClipToList("sfx_button_tap");
        yield return null;
    }

    /// <summary>
    /// Adds the clips that belong to sceneName through SoundManager.LoadAudioClipToList;
    /// LoadCurrentSceneAudioData starts it when the scene switcher reports a loaded level. Scene
    /// names without a case load nothing. Keep each case's list in step with the same scene in
    /// UnLoadSceneSpecificAudioData so the clips added here are removed when that scene is left.
    /// </summary>
    public IEnumerator LoadSceneSpecificAudioData(string sceneName)
    {
        // Defers all loading by one frame, so nothing is requested inside the OnLevelLoaded
        // callback itself.
        yield return null;

        switch (sceneName)
        {
            // MainMenu requests nothing beyond the clips already loaded at startup.
            case "MainMenu":
                break;

            // LevelMapScene adds a single clip, which the matching unload case removes again.
            case "LevelMapScene":
                SoundManager.Instance.LoadAudioClipToList("music_levelmap");
                break;

            // Mission spreads its clips over 30 batches of one to three names separated by 29
            // waits of 0.1 s, so the last clip is requested about 2.9 s of game time after the
            // first frame. WaitForSeconds uses scaled time, so with Time.timeScale at 0 the
            // remaining batches pause until time runs again.
            case "Mission":
                // LOAD ALL ESSENTIALS AUDIO CLIP FIRST       
                SoundManager.Instance.LoadAudioClipToList("sfx_music_exploration");

                // Each WaitForSeconds(0.1f) closes one batch: adding a name inside an existing
                // batch keeps the total at 2.9 s, while starting a new batch adds another 0.1 s.
                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("music_lose");
                SoundManager.Instance.LoadAudioClipToList("sfx_stab_kick");
                SoundManager.Instance.LoadAudioClipToList("music_win");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_hero take hit");
                SoundManager.Instance.LoadAudioClipToList("sfx_camera_zoom");
                SoundManager.Instance.LoadAudioClipToList("sfx_laugh-01");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_music_combat");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_alertstate_1");
                SoundManager.Instance.LoadAudioClipToList("vo_alertstate_2");
                SoundManager.Instance.LoadAudioClipToList("vo_awarestate_1");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_awarestate_2");
                SoundManager.Instance.LoadAudioClipToList("vo_camera_alert1");
                SoundManager.Instance.LoadAudioClipToList("vo_camera_alert2");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_causal_dailogue1");
                SoundManager.Instance.LoadAudioClipToList("vo_causal_dailogue2");
                SoundManager.Instance.LoadAudioClipToList("vo_enemyalert1");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_enemyalert2");
                SoundManager.Instance.LoadAudioClipToList("vo_herodead1");
                SoundManager.Instance.LoadAudioClipToList("vo_herodead2");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_searchstate_1");
                SoundManager.Instance.LoadAudioClipToList("vo_searchstate_2");
                SoundManager.Instance.LoadAudioClipToList("vo_searchstate_3");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_searchstate_4");
                SoundManager.Instance.LoadAudioClipToList("vo_enemyseesdeadbody1");
                SoundManager.Instance.LoadAudioClipToList("vo_enemyseesdeadbody2");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_music_combat");
                SoundManager.Instance.LoadAudioClipToList("vo_i_just_saw_someone_2");
                SoundManager.Instance.LoadAudioClipToList("sfx_hide");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_ar glasses");
                SoundManager.Instance.LoadAudioClipToList("sfx_reward");
                SoundManager.Instance.LoadAudioClipToList("sfx_handgun");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_elevator_stop");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_damage1");
                SoundManager.Instance.LoadAudioClipToList("sfx_sneakwalk");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_hero_jump");
                SoundManager.Instance.LoadAudioClipToList("sfx_footsteps_loop_inside");
                SoundManager.Instance.LoadAudioClipToList("sfx_safe_dooropen");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_safe_wheel");
                SoundManager.Instance.LoadAudioClipToList("sfx_staircase");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die3");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_stealth_flesh");
                SoundManager.Instance.LoadAudioClipToList("sfx_stealth_kill");
                SoundManager.Instance.LoadAudioClipToList("vo_hey_you_there");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_body_hit_floor");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_fall");
                SoundManager.Instance.LoadAudioClipToList("sfx_punch");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_explosion");
                SoundManager.Instance.LoadAudioClipToList("sfx_ladder_loop");
                SoundManager.Instance.LoadAudioClipToList("sfx_door_open");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_slide_door_open");
                SoundManager.Instance.LoadAudioClipToList("sfx_tap_computer");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_take_hit");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_umbrella_open");
                SoundManager.Instance.LoadAudioClipToList("sfx_glass_shatter");
                SoundManager.Instance.LoadAudioClipToList("sfx_disable_laser");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_computer_alarm");
                SoundManager.Instance.LoadAudioClipToList("sfx_alarm");
                SoundManager.Instance.LoadAudioClipToList("sfx_cc_camera_alerted");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_cc_camera_disabled");
                SoundManager.Instance.LoadAudioClipToList("sfx_doorlock disabled_2");
                SoundManager.Instance.LoadAudioClipToList("sfx_elevator_move");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_laugh-02");
                SoundManager.Instance.LoadAudioClipToList("sfx_message receive_2");
                SoundManager.Instance.LoadAudioClipToList("sfx_pivot door_close_2");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_pivot door_open");
                SoundManager.Instance.LoadAudioClipToList("vo_i_just_saw_someone");
                SoundManager.Instance.LoadAudioClipToList("vo_i_will_find_you_2");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("vo_i_will_find_you_3");
                SoundManager.Instance.LoadAudioClipToList("sfx_chopper_loop");
                SoundManager.Instance.LoadAudioClipToList("sfx_collect_medical");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_umbrella_shoot");
                SoundManager.Instance.LoadAudioClipToList("sfx_footsteps_loop");
                SoundManager.Instance.LoadAudioClipToList("sfx_weapon_unlock");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_death-01");
                SoundManager.Instance.LoadAudioClipToList("sfx_footsteps");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die1");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die2");
                SoundManager.Instance.LoadAudioClipToList("sfx_herodash");
                SoundManager.Instance.LoadAudioClipToList("sfx_chest_open");

                yield return new WaitForSeconds(0.1f);

                SoundManager.Instance.LoadAudioClipToList("sfx_chest_reward");
                SoundManager.Instance.LoadAudioClipToList("sfx_enemy_damage2");
                SoundManager.Instance.LoadAudioClipToList("sfx_gunshot_target_miss");

                yield return new WaitForSeconds(0.1f);

                // Final request of the Mission list. This coroutine runs on the persistent object
                // and nothing here stops it, so if the Mission unload case runs before this point,
                // the batches still remaining are added after that unload.
                SoundManager.Instance.LoadAudioClipToList("CufflinkMineBeep");
                break;

            // BaseBuilder requests its five clips in the same frame, with no waits between them.
            case "BaseBuilder":
                SoundManager.Instance.LoadAudioClipToList("music_basebuilder");
                SoundManager.Instance.LoadAudioClipToList("sfx_room_placement");
                SoundManager.Instance.LoadAudioClipToList("sfx_room_selection");
                SoundManager.Instance.LoadAudioClipToList("sfx_object_movement");
                SoundManager.Instance.LoadAudioClipToList("sfx_basebuilder_ambience");
                break;

            // Loads the single intro track, the same name LoadIntroAudio requests.
            case "TailorShopSequence":
                SoundManager.Instance.LoadAudioClipToList("music_kingsman_intro");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Removes the clips tied to sceneName through SoundManager.RemoveAudioClipFromList;
    /// UnLoadPreviousSceneAudioData starts it when a new load begins. Unlike loading, every removal
    /// for a scene happens in one frame, with no batching. Scene names without a case remove
    /// nothing.
    /// </summary>
    public IEnumerator UnLoadSceneSpecificAudioData(string sceneName)
    {
        // Defers the removals by one frame, so nothing is removed inside the OnLoadStarted
        // callback itself.
        yield return null;

        switch (sceneName)
        {
            // Launch has no load case; the Logo clip it removes is the one Awake requests, so Logo
            // stays loaded until a scene named Launch is left.
            case "Launch":
                SoundManager.Instance.RemoveAudioClipFromList("Logo");
                break;

            case "LevelMapScene":
                SoundManager.Instance.RemoveAudioClipFromList("music_levelmap");
                break;

            // Mission removes all the names its load case adds, plus sfx_button_tap, which
            // LoadCommonAudioData requested at startup; after leaving Mission that shared clip is
            // gone from the list unless something requests it again.
            case "Mission":
                SoundManager.Instance.RemoveAudioClipFromList("sfx_music_exploration");

                SoundManager.Instance.RemoveAudioClipFromList("music_lose");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_stab_kick");
                SoundManager.Instance.RemoveAudioClipFromList("music_win");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_hero take hit");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_camera_zoom");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_laugh-01");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_music_combat");

                SoundManager.Instance.RemoveAudioClipFromList("vo_i_just_saw_someone_2");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_hide");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_ar glasses");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_reward");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_handgun");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_elevator_stop");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_damage1");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_sneakwalk");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_hero_jump");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_footsteps_loop_inside");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_safe_dooropen");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_safe_wheel");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_staircase");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_die3");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_stealth_flesh");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_stealth_kill");
                SoundManager.Instance.RemoveAudioClipFromList("vo_hey_you_there");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_button_tap");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_body_hit_floor");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_fall");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_punch");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_explosion");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_ladder_loop");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_door_open");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_slide_door_open");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_tap_computer");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_take_hit");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_umbrella_open");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_glass_shatter");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_disable_laser");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_computer_alarm");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_alarm");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_cc_camera_alerted");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_cc_camera_disabled");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_doorlock disabled_2");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_elevator_move");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_laugh-02");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_message receive_2");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_pivot door_close_2");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_pivot door_open");
                SoundManager.Instance.RemoveAudioClipFromList("vo_i_just_saw_someone");
                SoundManager.Instance.RemoveAudioClipFromList("vo_i_will_find_you_2");

                SoundManager.Instance.RemoveAudioClipFromList("vo_i_will_find_you_3");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_chopper_loop");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_collect_medical");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_umbrella_shoot");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_footsteps_loop");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_weapon_unlock");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_death-01");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_footsteps");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_die1");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_die2");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_herodash");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_chest_open");

                SoundManager.Instance.RemoveAudioClipFromList("sfx_chest_reward");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_enemy_damage2");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_gunshot_target_miss");

                SoundManager.Instance.RemoveAudioClipFromList("CufflinkMineBeep");
                SoundManager.Instance.RemoveAudioClipFromList("vo_alertstate_1");
                SoundManager.Instance.RemoveAudioClipFromList("vo_alertstate_2");

                SoundManager.Instance.RemoveAudioClipFromList("vo_awarestate_1");
                SoundManager.Instance.RemoveAudioClipFromList("vo_awarestate_2");
                SoundManager.Instance.RemoveAudioClipFromList("vo_camera_alert1");

                SoundManager.Instance.RemoveAudioClipFromList("vo_camera_alert2");
                SoundManager.Instance.RemoveAudioClipFromList("vo_causal_dailogue1");
                SoundManager.Instance.RemoveAudioClipFromList("vo_causal_dailogue2");

                SoundManager.Instance.RemoveAudioClipFromList("vo_enemyalert1");
                SoundManager.Instance.RemoveAudioClipFromList("vo_enemyalert2");
                SoundManager.Instance.RemoveAudioClipFromList("vo_herodead1");

                SoundManager.Instance.RemoveAudioClipFromList("vo_herodead2");
                SoundManager.Instance.RemoveAudioClipFromList("vo_searchstate_1");
                SoundManager.Instance.RemoveAudioClipFromList("vo_searchstate_2");

                SoundManager.Instance.RemoveAudioClipFromList("vo_searchstate_3");
                SoundManager.Instance.RemoveAudioClipFromList("vo_searchstate_4");
                SoundManager.Instance.RemoveAudioClipFromList("vo_enemyseesdeadbody1");

                SoundManager.Instance.RemoveAudioClipFromList("vo_enemyseesdeadbody2");
                break;

            // Mirrors the BaseBuilder load case name for name.
            case "BaseBuilder":
                SoundManager.Instance.RemoveAudioClipFromList("music_basebuilder");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_room_placement");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_room_selection");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_object_movement");
                SoundManager.Instance.RemoveAudioClipFromList("sfx_basebuilder_ambience");
                break;

            case "TailorShopSequence":
                SoundManager.Instance.RemoveAudioClipFromList("music_kingsman_intro");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Requests clips from the scene lists together with several names no scene case loads, in one
    /// long staggered pass: a 2 s wait, then small batches separated by 26 waits of 0.5 s, so the
    /// last batch and the log line arrive about 15 s of game time after the coroutine starts. Of
    /// these clips, only names that also appear in an unload case are ever removed.
    /// </summary>
    IEnumerator LoadAudioData()
    {
        //LOAD AUDIO DATA STEP BY STEP
        yield return new WaitForSeconds(2f);

        SoundManager.Instance.LoadAudioClipToList("music_levelmap");
        SoundManager.Instance.LoadAudioClipToList("music_lose");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_music_exploration");
        SoundManager.Instance.LoadAudioClipToList("sfx_hero_fall");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("music_basebuilder");
        SoundManager.Instance.LoadAudioClipToList("sfx_stab_kick");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("music_win");
        SoundManager.Instance.LoadAudioClipToList("sfx_hero take hit");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_basebuilder_ambience");
        SoundManager.Instance.LoadAudioClipToList("sfx_camera_zoom");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_laugh-01");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_music_combat");
        SoundManager.Instance.LoadAudioClipToList("vo_i_just_saw_someone_2");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_object_levelup");
        SoundManager.Instance.LoadAudioClipToList("sfx_hide");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_player_level_up");
        SoundManager.Instance.LoadAudioClipToList("sfx_ar glasses");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_reward");
        SoundManager.Instance.LoadAudioClipToList("sfx_handgun");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_room_ambience");
        SoundManager.Instance.LoadAudioClipToList("sfx_elevator_stop");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_selfdestruct");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_damage1");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_sneakwalk");
        SoundManager.Instance.LoadAudioClipToList("sfx_hero_jump");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_footsteps_loop_inside");
        SoundManager.Instance.LoadAudioClipToList("sfx_safe_dooropen");
        SoundManager.Instance.LoadAudioClipToList("sfx_safe_wheel");
        SoundManager.Instance.LoadAudioClipToList("sfx_staircase");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die3");
        SoundManager.Instance.LoadAudioClipToList("sfx_stealth_flesh");
        SoundManager.Instance.LoadAudioClipToList("sfx_stealth_kill");
        SoundManager.Instance.LoadAudioClipToList("vo_hey_you_there");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_button_tap");
        SoundManager.Instance.LoadAudioClipToList("sfx_body_hit_floor");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_fall");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_punch");
        SoundManager.Instance.LoadAudioClipToList("sfx_explosion");
        SoundManager.Instance.LoadAudioClipToList("sfx_ladder_loop");
        SoundManager.Instance.LoadAudioClipToList("sfx_door_open");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_slide_door_open");
        SoundManager.Instance.LoadAudioClipToList("sfx_tap_computer");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_take_hit");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_umbrella_open");
        SoundManager.Instance.LoadAudioClipToList("sfx_glass_shatter");
        SoundManager.Instance.LoadAudioClipToList("sfx_disable_laser");
        SoundManager.Instance.LoadAudioClipToList("sfx_computer_alarm");
        SoundManager.Instance.LoadAudioClipToList("sfx_alarm");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_cc_camera_alerted");
        SoundManager.Instance.LoadAudioClipToList("sfx_cc_camera_disabled");
        SoundManager.Instance.LoadAudioClipToList("sfx_doorlock disabled_2");
        SoundManager.Instance.LoadAudioClipToList("sfx_elevator_move");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_laugh-02");
        SoundManager.Instance.LoadAudioClipToList("sfx_message receive_2");
        SoundManager.Instance.LoadAudioClipToList("sfx_pivot door_close_2");
        SoundManager.Instance.LoadAudioClipToList("sfx_pivot door_open");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("vo_i_just_saw_someone");
        SoundManager.Instance.LoadAudioClipToList("vo_i_will_find_you_2");
        SoundManager.Instance.LoadAudioClipToList("vo_i_will_find_you_3");
        SoundManager.Instance.LoadAudioClipToList("sfx_chopper_loop");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_collect_medical");
        SoundManager.Instance.LoadAudioClipToList("sfx_room_placement");
        SoundManager.Instance.LoadAudioClipToList("sfx_room_selection");
        SoundManager.Instance.LoadAudioClipToList("sfx_umbrella_shoot");
        SoundManager.Instance.LoadAudioClipToList("sfx_footsteps_loop");

        yield return new WaitForSeconds(0.5f);
        SoundManager.Instance.LoadAudioClipToList("sfx_object_movement");
        SoundManager.Instance.LoadAudioClipToList("sfx_weapon_unlock");
        SoundManager.Instance.LoadAudioClipToList("sfx_room_placement");
        SoundManager.Instance.LoadAudioClipToList("sfx_room_selection");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_death-01");
        SoundManager.Instance.LoadAudioClipToList("sfx_footsteps");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die1");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_die2");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("sfx_herodash");
        SoundManager.Instance.LoadAudioClipToList("sfx_chest_open");
        SoundManager.Instance.LoadAudioClipToList("sfx_chest_reward");
        SoundManager.Instance.LoadAudioClipToList("sfx_enemy_damage2");
        SoundManager.Instance.LoadAudioClipToList("sfx_gunshot_target_miss");
        SoundManager.Instance.LoadAudioClipToList("CufflinkMineBeep");

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.LoadAudioClipToList("music_kingsman_intro");
        SoundManager.Instance.LoadAudioClipToList("music_level_up");
        // Marks the end of the pass in the log, after the last batch has been requested.
        Debug.Log("ENDED ******************************");
    }

    /// <summary>
    /// StartCoroutine executes LoadCommonAudioData up to its yield, so its two clips are requested
    /// before Logo. DontDestroyOnLoad keeps this GameObject, its running coroutines and its event
    /// handlers alive across scene switches; it only affects root GameObjects, so this object must
    /// not be given a parent.
    /// </summary>
    void Awake()
    {
        StartCoroutine(LoadCommonAudioData());
        DontDestroyOnLoad(this.gameObject);

        // Logo is loaded only here and removed only by the Launch unload case.
        SoundManager.Instance.LoadAudioClipToList("Logo");
    }

    /// <summary>
    /// Hooks scene-switch events only if GameManager.Instance and its sceneSwitcher both exist when
    /// Start runs; if either is missing, this object never loads or unloads scene clips, because
    /// Start is not run again.
    /// </summary>
    void Start()
    {
        if (GameManager.Instance != null && GameManager.Instance.sceneSwitcher != null)
        {
            // OnLoadStarted triggers the unload of the level being left and OnLevelLoaded the load
            // of the new one; each handler only starts a coroutine, and both coroutines begin with
            // a one-frame wait.
            GameManager.Instance.sceneSwitcher.OnLoadStarted += UnLoadPreviousSceneAudioData;
            GameManager.Instance.sceneSwitcher.OnLevelLoaded += LoadCurrentSceneAudioData;
        }
    }

    void UnLoadPreviousSceneAudioData(string sceneName)
    {
        // The sceneName passed by the event is not used here; the scene whose clips are removed is
        // whatever PreviousLoadedLevel() returns at the moment the load starts.
        StartCoroutine(UnLoadSceneSpecificAudioData(GameManager.Instance.sceneSwitcher.PreviousLoadedLevel()));
    }

    void LoadCurrentSceneAudioData(string sceneName)
    {
        // Passes the loaded scene's name straight to LoadSceneSpecificAudioData, whose case labels
        // must match it exactly, since a switch on a string compares ordinally and
        // case-sensitively.
        StartCoroutine(LoadSceneSpecificAudioData(sceneName));
    }

    /// <summary>
    /// Waits until the end of the current frame, after rendering, then requests the same intro
    /// track the TailorShopSequence case loads.
    /// </summary>
    IEnumerator LoadIntroAudio()
    {
        yield return new WaitForEndOfFrame();

        SoundManager.Instance.LoadAudioClipToList("music_kingsman_intro");
    }

    public void OnDestroy()
    {
        // Removes the two handlers added in Start, behind the same null checks; because the object
        // persists across scenes, this normally runs only when it is destroyed explicitly or the
        // application quits.
        if (GameManager.Instance != null && GameManager.Instance.sceneSwitcher != null)
        {
            GameManager.Instance.sceneSwitcher.OnLoadStarted -= UnLoadPreviousSceneAudioData;
            GameManager.Instance.sceneSwitcher.OnLevelLoaded -= LoadCurrentSceneAudioData;
        }
    }
}
