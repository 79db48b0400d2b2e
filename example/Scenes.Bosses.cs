using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss arenas, and what every boss fight is built of: the arena's stage with the boss health bar, the boss monster,
/// the fight's sequence with its trigger, dialogue and music, and the stage block.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The stage of a boss arena: the level, the windows, a dialogue window and the boss health bar.
    /// </summary>
    static (EvoUIManager, Player, DialogueWindow) BuildArenaStage()
    {
        (EvoUIManager ui, Player player) = BuildStage();
        BuildWindows(ui);
        DialogueWindow window = BuildDialogueWindow(ui);
        ui.bossHealthBar = Add<BossEvoProgressBar>("BossHealthBar", ui.transform);
        ui.bossHealthBar.progressBar = Add<EvoProgressBar>("ProgressBar", ui.bossHealthBar.transform);
        ui.bossHealthBar.progressBar.foregroundBar = Add<Image>("Foreground", ui.bossHealthBar.progressBar.transform).transform;
        ui.bossHealthBar.gameObject.SetActive(false);
        return (ui, player, window);
    }

    /// <summary>
    /// A boss: a monster of the enemies' layer that hits do not knock back, whose body is its torso, with the skeleton
    /// SkeletonData/skeleton; its stats come from the boss table under enemyCode. Its behaviour T waits switched off for
    /// the sequence, as the scene holds it (it never hears OnEnable until then).
    /// </summary>
    static T BossMonster<T>(string name, string enemyCode, string skeleton, Vector3 position) where T : MonoBehaviour
    {
        GameObject root = Child(name, null, false);
        root.layer = LayerMask.NameToLayer("Enemies");
        root.transform.position = position;
        root.AddComponent<BoxCollider2D>();
        root.AddComponent<Character>();
        root.AddComponent<CorgiController>();
        root.AddComponent<Health>().DestroyOnDeath = false;
        root.AddComponent<CharacterHorizontalMovement>();
        root.AddComponent<CharacterPause>();
        var monster = root.AddComponent<Monster>();
        monster.applyKnockBack = false;
        monster.torso = Part<Torso>("Torso", Child("Body", root.transform).transform);
        monster.torso.GetComponent<SkeletonAnimation>().skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/" + skeleton);
        root.AddComponent<Boss>().enemyCode = enemyCode;
        T behavior = root.AddComponent<T>();
        behavior.enabled = false;
        root.SetActive(true);
        return behavior;
    }

    /// <summary>
    /// The fight of a boss: its sequence T, with the intro dialogue (the boss's name, then its lines) and the music of
    /// the fight and of after it (players of their own, which play on once the sequence is off), and the trigger at
    /// triggerPos that starts it, under the sequence, which switches it off with itself once the boss is beaten. The
    /// sequence is made first, as the trigger finds it when it comes on.
    /// </summary>
    static T BossFight<T>(Boss boss, DialogueWindow window, Vector3 triggerPos, string nameKey, params string[] lineKeys) where T : BossSequence
    {
        GameObject go = new GameObject("BossSequence");
        Dialogue(go, window, nameKey, lineKeys);
        T sequence = go.AddComponent<T>();
        sequence.boss = boss;
        sequence.bossBgmPlayer = Add<BgmPlayer>("BossBgm");
        sequence.bossBgmPlayer.bgm = new AudioClip { name = "BossBgm", length = 60f };
        sequence.postBattleBgmPlayer = Add<BgmPlayer>("PostBattleBgm");
        sequence.postBattleBgmPlayer.bgm = new AudioClip { name = "StageBgm", length = 60f };
        BossTrigger trigger = Zone<BossTrigger>("BossTrigger", triggerPos, false);
        trigger.AutoActivation = true;
        trigger.transform.parent = go.transform;
        return sequence;
    }

    /// <summary>
    /// A dialogue on host: each line is said by nameKey, without portraits.
    /// </summary>
    static DialogueSequence Dialogue(GameObject host, DialogueWindow window, string nameKey, params string[] lineKeys)
    {
        var dialogue = host.AddComponent<DialogueSequence>();
        dialogue.dialogueWindow = window;
        dialogue.dialogues = new List<string>(lineKeys);
        dialogue.names = dialogue.dialogues.ConvertAll(line => nameKey);
        dialogue.prefabIndices = dialogue.dialogues.ConvertAll(line => -1);
        dialogue.prefabNames = new List<string>();
        dialogue.portraitOffsets = new List<Vector2>();
        dialogue.lineClips = new List<AudioClip>();
        return dialogue;
    }

    /// <summary>
    /// The wall that shuts the arena during the fight, off until the fight starts.
    /// </summary>
    static GameObject StageBlock(Vector3 position)
    {
        GameObject block = Child("StageBlock", null, false);
        block.transform.position = position;
        block.AddComponent<BoxCollider2D>();
        return block;
    }
}
