/*
 * Writes and reads one save file holding the state of nine managers taken from Context.Me. Save
 * writes a version tag, the current UTC time as a tick string, and then has each ISaveable manager
 * write its data in a fixed order. Load reads the same two header values and then hands the one
 * reader to the same managers in the same order. Every manager reads from the stream in sequence,
 * so the order in Load must match the order in Save exactly. A GameOver event deletes the file,
 * and lastGameSaveTime stops a second save at the same moment.
 */
using System;
using UnityEngine;
using System.IO;

public class SaveGameManager : ManagerBase {

    /// <summary>
    /// The same bare name goes to ES2Reader.Create and ES2Writer.Create, while the existence check
    /// and delete use it joined to Application.persistentDataPath.
    /// </summary>
    private const string fileName = "vikingvillage.sav";

    /// <summary>
    /// Written first into every save; Load refuses any file whose first value differs, so changing
    /// this string makes all older files unloadable.
    /// </summary>
    private const string version = "prod1.9";

    /// <summary>
    /// Time.unscaledTime of the last save that completed; Save compares against it to skip repeats.
    /// </summary>
    [SerializeField] private float lastGameSaveTime = 0.0f;

    public override void Initialize() {
        lastGameSaveTime = 0.0f;
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.GameOver);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.GameOver:
                DeleteSaveFile();
                break;
        }
    }

    string GetFileNameWithFullPath() {
        // Joins the persistent data folder and the file name with the platform's separator
        // character.
        string fullFilename = string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, fileName);

        return fullFilename;
    }

    public bool DoesSaveFileExist() {
        string filepath = GetFileNameWithFullPath();
        bool fileExists = File.Exists(filepath);

        return fileExists;
    }

    public void DeleteSaveFile() {
        string filepath = GetFileNameWithFullPath();

        // The existence check makes deleting when there is no save a quiet no-op.
        if (!string.IsNullOrEmpty(filepath) && DoesSaveFileExist()) {
            File.Delete(filepath);
        }
    }



    /// <summary>
    /// Returns false when there is no file or the version differs. Returns true otherwise, even if
    /// the save time could not be parsed.
    /// </summary>
    public bool Load() {
        if(!DoesSaveFileExist()) {
            Debug.LogFormat("SaveGameManager->Load: Save file doesn't exist.");
            return false;
        }

        ISaveable buildingManager = Context.Me.BuildingManager;
        ISaveable gameplayManager = Context.Me.GameplayManager;
        ISaveable dayNightManager = Context.Me.DayNightManager;
        ISaveable finalShipManager = Context.Me.FinalShipManager;
        ISaveable resourceManager = Context.Me.ResourceManager;
        ISaveable enemyWaveManager = Context.Me.EnemyWaveManager;
        ISaveable creepManager = Context.Me.CreepManager;
        ISaveable statsManager = Context.Me.StatsManager;
        ISaveable tutorialManager = Context.Me.TutorialManager;

        string versionLoaded;
        // Each Read takes the next value in the order Save wrote it.
        using (ES2Reader reader = ES2Reader.Create(fileName)) {
            //NOTE: Check saved version matches
            versionLoaded = reader.Read<string>();
            if (versionLoaded != version) {
                Debug.LogErrorFormat("Save game version mismatch - saved version: {0}, actual version: {1}", versionLoaded, version);
                // Returning inside the using block still disposes the reader, and no manager has
                // loaded anything yet.
                return false;
            }

            //NOTE: Display saved times
            string gameSaveTimeStr = reader.Read<string>();
            long gameSaveTimeSigned;
            // A bad time string is only logged; loading goes on because the value is only used for
            // display.
            if (long.TryParse(gameSaveTimeStr, out gameSaveTimeSigned)) {
                // The ticks came from DateTime.UtcNow, so the time shown is UTC, although the
                // DateTime built here is not marked as UTC.
                DateTime gameSaveTime = new DateTime(gameSaveTimeSigned);
                Debug.LogFormat("SaveGameManager->Load: Loaded save game time: {0}", gameSaveTime.ToLongTimeString());
            } else {
                Debug.LogErrorFormat("SaveGameManager->Load: Couldn't parse save time string: {0}", gameSaveTimeStr);
            }

            // Must mirror the order of the Save calls below; swapping two lines would feed one
            // manager the other's data.
            buildingManager.Load(reader);
            gameplayManager.Load(reader);
            dayNightManager.Load(reader);
            finalShipManager.Load(reader);
            resourceManager.Load(reader);
            enemyWaveManager.Load(reader);
            creepManager.Load(reader);
            statsManager.Load(reader);
            tutorialManager.Load(reader);

            Debug.LogFormat("SaveGameManager: Loaded data");
        }

        return true;
    }

    public void Save() {
        // Skips when the two times count as equal within 0.001 s. This covers a second call in the
        // same frame, since unscaledTime does not change within a frame. It also covers a call
        // near time 0 while lastGameSaveTime still holds its reset value.
        if (Utils.IsEqual(lastGameSaveTime, Time.unscaledTime, 0.001f)) {
            Debug.LogFormat("SaveGameManager->Save: Skipping save as the game was saved recently ({0})", lastGameSaveTime);
            return;
        }

        ISaveable buildingManager = Context.Me.BuildingManager;
        ISaveable gameplayManager = Context.Me.GameplayManager;
        ISaveable dayNightManager = Context.Me.DayNightManager;
        ISaveable finalShipManager = Context.Me.FinalShipManager;
        ISaveable resourceManager = Context.Me.ResourceManager;
        ISaveable enemyWaveManager = Context.Me.EnemyWaveManager;
        ISaveable creepManager = Context.Me.CreepManager;
        ISaveable statsManager = Context.Me.StatsManager;
        ISaveable tutorialManager = Context.Me.TutorialManager;

        using (ES2Writer writer = ES2Writer.Create(fileName)) {
            //NOTE: Save version (so that we can handle the case where a new version is released and we have to load this save game file)
            writer.Write(version);

            //NOTE: Save current time in ticks
            writer.Write(DateTime.UtcNow.Ticks.ToString());

            // Same order as the Load calls; Load relies on it.
            buildingManager.Save(writer);
            gameplayManager.Save(writer);
            dayNightManager.Save(writer);
            finalShipManager.Save(writer);
            resourceManager.Save(writer);
            enemyWaveManager.Save(writer);
            creepManager.Save(writer);
            statsManager.Save(writer);
            tutorialManager.Save(writer);

            // Commits the written values and flushes the underlying writer before the using block
            // disposes it.
            writer.Save(false);
            writer.writer.Flush();

            Debug.LogFormat("SaveGameManager: Saved game at: {0}. Last save at: {1}", Time.unscaledTime, lastGameSaveTime);
        }

        // Only set after the write block finishes, so a save that throws does not block the next
        // attempt.
        lastGameSaveTime = Time.unscaledTime;
    }
}
