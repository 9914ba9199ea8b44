using UnityEngine;
using System;
using System.IO;

public class DateLocker : MonoBehaviour
{
    public enum LockAction
    {
        LoadLevel,
        Quit
    }

    public bool activated = false;

    public int year;
    public int month;
    public int day;

    public int loadLevelNumber = 0;

    public string lockIdentifier;

    public LockAction action = LockAction.Quit;

    public void Awake () 
    {
        // The component does nothing unless activated is set.
        if(!activated) 
        {
            return;
        }

        string lockFile = null;
        if(!string.IsNullOrEmpty(lockIdentifier))
        {
            // Generate a path that we can use to store the lock file to indicate execution
            var parentDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if(!string.IsNullOrEmpty(parentDir))
            {
                // The marker file lives in the user's application data folder, outside the game's
                // own files, and is then marked hidden.
                lockFile = parentDir + Path.DirectorySeparatorChar + ".strangeplace." + lockIdentifier + ".xml";

                // If the lock exists, we execute our normal action
                if(File.Exists(lockFile))
                {
                    ExecuteAction();
                    return;
                }
            }
        }

        // If we have not deployed already, continue
        var now = DateTime.UtcNow;
        // This is midnight of the given day with unspecified kind, compared against UTC now. A
        // month or day out of range throws here.
        var date = new DateTime(year, month, day);
        if(now >= date)
        {
            // If we have a lock identifier, create a note that we were executed
            if(lockFile != null)
            {
                File.Create(lockFile).Close();
                File.SetAttributes(lockFile, File.GetAttributes(lockFile) | FileAttributes.Hidden);
            }

            ExecuteAction();
            return;
        }
    }

    public void ExecuteAction()
    {
        if(action == LockAction.LoadLevel)
        {
            Application.LoadLevel(loadLevelNumber);
        }
        else if(action == LockAction.Quit)
        {
            Application.Quit();
        }
    }
}
