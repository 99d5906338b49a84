/*
 * Shows a loading screen that may start a full-screen cutscene for the pending level, then loads
 * that level. Start waits for CheckPlayMovie to finish before calling LoadLevel.
 */
using UnityEngine;
using System.Collections;

public class LoadingPanel : MonoBehaviour
{

    // Use this for initialization
    IEnumerator Start()
    {
        yield return StartCoroutine(CheckPlayMovie());
        Application.LoadLevel(GameSave.Instance.PendingLevel);
    }

    private IEnumerator CheckPlayMovie()
    {
        MovieID ID = MovieID.None;
        string PendingLevel = GameSave.Instance.PendingLevel;
        // The first two cutscenes play only while the given SnowForest entry has no stars. The
        // other two play every time their level is pending.
        if (PendingLevel == "w_sm_level01" && GameSave.Instance.GetNumStars("SnowForest", 0) == 0)
        {
            ID = MovieID.CutScene01;
        }
        else if (PendingLevel == "MainMenu" && GameSave.Instance.GetNumStars("SnowForest", 1) == 0)
        {
            ID = MovieID.CutScene02;
        }
        else if (PendingLevel == "w_sm_level07")
        {
            ID = MovieID.CutScene03;
        }
        else if (PendingLevel == "w_df_level10")
        {
            ID = MovieID.CutScene06;
        }

        if (ID != MovieID.None)
        {
            MovieMan.PlayFullScreenMovie(ID);
        }

        yield return null;
        yield return null; //Wait for DLC to destroy.
    }
}
