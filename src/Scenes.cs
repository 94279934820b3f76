using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Hands a parameter to the next scene: Load keeps it under its key and loads the scene, getParam gives it back.
/// </summary>
public static class Scenes
{
    private static Dictionary<string, string> parameters = new Dictionary<string, string>();

    public static void Load(string sceneName, string paramKey, string paramValue)
    {
        parameters[paramKey] = paramValue;
        SceneManager.LoadScene(sceneName);
    }

    public static string getParam(string paramKey)
    {
        string value;
        return parameters.TryGetValue(paramKey, out value) ? value : string.Empty;
    }
}
