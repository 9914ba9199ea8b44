/*
 * Writes GameplayStats events as text lines to a log file, acting as one of its consumers.
 * OnEnable expands the tokens in outputPath, opens the file and registers; OnDisable unregisters
 * and closes it. Each line starts with Time.time.
 */
using System;
using System.IO;
using UnityEngine;

[RequireComponent(typeof(GameplayStats))]
public class GameplayStatsLogWriter : MonoBehaviour, IGameplayStatsConsumer
{
    /// <summary>
    /// {date} becomes yyyy-MM-dd and {time} becomes HHmm from local time, so 14:05 gives 1405.
    /// </summary>
    public string outputPath = "{app}-{date}-{time}.log";

    private GameplayStats stats;
    private StreamWriter writer;

    protected void OnEnable()
    {
        stats = GetComponent<GameplayStats>();
        if(stats == null)
        {
            enabled = false;
            return;
        }

        // Resolve tokens
        var path = outputPath;
        var now = DateTime.Now;
        path = path.Replace("{date}", now.ToString("yyyy-MM-dd"));
        path = path.Replace("{time}", now.ToString("HHmm"));
        // {app} is the executable name without extension, taken from the first command-line
        // argument.
        path = path.Replace("{app}", Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]));

        // A relative result is placed under persistentDataPath.
        if(!Path.IsPathRooted(path))
        {
            path = Path.Combine(Application.persistentDataPath, path);
        }

        try
        {
            // CreateText replaces an existing file, so two runs started in the same minute share
            // one name and the later log replaces the earlier.
            writer = File.CreateText(path);
        }
        catch(Exception e)
        {
            Debug.LogError("Could not create log file '" + path + "': " + e.Message);
            // Disabling here runs OnDisable, which copes with the unregistered consumer and the
            // null writer.
            enabled = false;
            return;
        }

        stats.RegisterConsumer(this);
    }

    protected void OnDisable()
    {
        if(stats == null)
        {
            return;
        }

        stats.RemoveConsumer(this);

        if(writer != null)
        {
            writer.Close();
            writer = null;
        }
    }

    public void OnLevelStart(int index, string levelName)
    {
        // {0:0000} rounds Time.time to a whole number padded to four digits, e.g. 75.6 prints
        // 0076.
        writer.WriteLine(String.Format("{0:0000}: Level {1}", Time.time, levelName));
    }

    public void OnLevelEnd(int index, string levelName, float levelTime, LoadLevelTrigger trigger, int deathCount)
    {
        // {3:#} prints levelTime rounded to whole seconds; a time below 0.5 prints nothing.
        writer.WriteLine(String.Format("{0:0000}: {1} ended with {2} and took {3:#} seconds with {4} deaths.", Time.time, levelName, trigger, levelTime, deathCount));
    }

    public void OnHurt(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position)
    {
        // A missing sender is logged as the text null.
        var senderName = sender != null ? sender.name : (string)"null";
        writer.WriteLine(String.Format("{0:0000}: {1} received {2} ({3}) by {4} at {5}", Time.time, receiver.name, type, delta, senderName, position));
    }

    public void OnDeath(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position)
    {
        var senderName = sender != null ? sender.name : (string)"null";
        writer.WriteLine(String.Format("{0:0000}: {1} died from {2} ({3}) by {4} at {5}", Time.time, receiver.name, type, delta, senderName, position));
    }
}
