/*
 * Keeps a singleton that maps each SceneType to a localized display name, loads scenes by their
 * enum name, and ends a load by waiting for the global object pooler before level setup continues.
 * InitializeScenes needs StringDatabase.me and must run before names are read; GetSceneName falls
 * back to the raw enum name for any type it has not named. FinishLoading is a coroutine that
 * reports progress through PlayerResources each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    public static SceneController me;

    public bool waitForPooledObjects = true;

    private Dictionary<SceneType, string> sceneNames = new Dictionary<SceneType, string>();

    #region Methods - MonoBehaviors & Awake
    // Kept across scenes with the GameController it lies under
    private void Awake()
    {
        // A second instance leaves the stored one in place and does not destroy itself.
        if (me != null)
            return;

        me = this;
    }
    #endregion

    #region Methods - Scene names ---------------------------------------
    public void InitializeScenes()
    {
        // Clearing first means a rerun rebuilds every name from the current localized text.
        sceneNames.Clear();
        AddSceneName(SceneType.Stage_1_MiniBoss, StringType.LevelName_Elevator, "Elevator");
        AddSceneName(SceneType.Stage_1_Boss, StringType.LevelName_Boss1, "Boss 1");
        AddSceneName(SceneType.Stage_2_MiniBoss, StringType.LevelName_MiniBoss2, "Mini Boss 2");
        AddSceneName(SceneType.Stage_2_Boss, StringType.LevelName_Boss2, "Boss 2");
        AddSceneName(SceneType.Prison, StringType.LevelName_Prison, "Prison");
        AddSceneName(SceneType.X1_Prison, StringType.LevelName_Prison, "Prison");
        AddSceneName(SceneType.CatPrison, StringType.LevelName_CatPrison, "Cat Prison");
        AddSceneName(SceneType.Temple_GreenBlock, StringType.LevelName_GreenBlockTemple, "Green Block Temple");
        AddSceneName(SceneType.Temple_BlueBlock, StringType.LevelName_BlueBlockTemple, "Blue Block Temple");
        AddSceneName(SceneType.Temple_RedBlock, StringType.LevelName_RedBlockTemple, "Red Block Temple");
        AddSceneName(SceneType.Temple_MagneticBlock, StringType.LevelName_MagneticBlockTemple, "Magnetic Block Temple");

        // Stages: "Stage 1-2"
        string stage = StringDatabase.me.GetLocalizedText(StringType.Stage, "Stage");
        foreach (SceneType sceneType in System.Enum.GetValues(typeof(SceneType)))
        {
            string name = sceneType.ToString().Replace("X1_", "");
            // Names set above win, so Stage_1_MiniBoss keeps "Elevator"; otherwise X1_Stage_2_3
            // loses its prefix, Substring(6) skips "Stage_", and it becomes "Stage 2-3" with the
            // localized stage word.
            if (!sceneNames.ContainsKey(sceneType) && name.StartsWith("Stage_"))
                sceneNames[sceneType] = stage + " " + name.Substring(6).Replace('_', '-');
        }
    }

    private void AddSceneName(SceneType sceneType, StringType stringType, string englishName)
    {
        sceneNames[sceneType] = StringDatabase.me.GetLocalizedText(stringType, englishName);
    }

    public string GetSceneName(SceneType sceneType)
    {
        // Unnamed types show their enum name, e.g. "CatPrison" before InitializeScenes runs.
        if (!sceneNames.ContainsKey(sceneType))
            return sceneType.ToString();

        return sceneNames[sceneType];
    }
    #endregion

    #region Methods - Loading -------------------------------------------
    public void LoadScene(SceneType sceneType)
    {
        // The scene asset's name must match the enum member's name exactly.
        SceneManager.LoadScene(sceneType.ToString());
    }

    // Waits until the global pooler has made all objects asked for, showing the progress
    public IEnumerator FinishLoading()
    {
        ObjectPooler pooler = ObjectPooler.globalPooler;
        // With no global pooler the loop is skipped and loading completes at once.
        while (pooler != null && pooler.GetFillProgress() < 1f)
        {
            PlayerResources.me.SetValue(ResourceType.LoadingProgress, pooler.GetFillProgress());
            PlayerResources.me.UpdateUI(ResourceType.LoadingProgress);
            yield return null;
        }

        // Progress is set to exactly 1 so the UI shows completion before InitializeLevel_Part2
        // runs.
        PlayerResources.me.SetValue(ResourceType.LoadingProgress, 1f);
        PlayerResources.me.UpdateUI(ResourceType.LoadingProgress);

        LevelController.me.InitializeLevel_Part2();
    }
    #endregion
}
