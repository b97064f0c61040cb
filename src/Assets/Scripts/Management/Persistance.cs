/*
 * Saves the active scene name, together with data from the Albin object, as JSON to Albin.txt in
 * the working directory; Load reopens the scene stored there.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Persistance
{
    

    public static void Save()
    {
        var sf = new SaveFile(Object.FindObjectOfType<Albin>(), SceneManager.GetActiveScene().name);
        Object.FindObjectOfType<Albin>().SaveToJson();
        // FileMode.Create truncates an existing file, so each save replaces the previous one.
        using (FileStream fs = File.Open(Path.Combine(System.Environment.CurrentDirectory, "Albin.txt"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
        using (StreamWriter sw = new(fs))
        {
            sw.Write(JsonUtility.ToJson(sf));
        }
    }
        

    public static void Load()
    {
        var path = Path.Combine(System.Environment.CurrentDirectory, "Albin.txt");
        // With no save file, Load does nothing.
        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new(path))
        {
            var stats = sr.ReadToEnd();
            SceneManager.LoadScene(JsonUtility.FromJson<SaveFile>(stats).scene);
        }
    }

    public static string LoadConfig()
    {
        return null;
    }
}
