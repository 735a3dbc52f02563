/*
 * Collects key-value pairs for one level session and posts them as a form to a stats server,
 * together with the saved settings file. StartLevelSession resets the pairs to the platform and
 * app entries, SetSessionData adds or overwrites entries, and PostSessionToServer sends them. The
 * reply is awaited in a coroutine on the GameManager, which raises a success or a failure event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

public class ZStat
{
    private string _url = "http://stats.example/zgstat/poststat.php?";
    private Dictionary<string, string> _session;

    public ZStat()
    {
        _session = new Dictionary<string, string>();
    }

    public void StartLevelSession()
    {
        _session.Clear();
        _session["platform"] = "Windows";
        _session["app"] = "Matchventures";
    }

    public void SetSessionData(string key, string value)
    {
        _session[key] = value;
    }

    public static void CopyTo(Stream input, Stream output)
    {
        // Copies in 16 KB chunks until Read returns 0 at the end of input.
        byte[] buffer = new byte[16 * 1024];
        int len;
        while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, len);
        }
    }

    public void UploadSettingsToServer(WWWForm form)
    {
        // Saving first makes the attached file current. If the folder or file is missing, the form
        // goes out without "filedata".
        Singleton<GameManager>.Instance.Settings.Save(true);
        string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/SilverTale";
        if (Directory.Exists(dataPath))
        {
            var filepath = dataPath + "/save.die";
            if (File.Exists(filepath))
            {
                byte[] bytes = File.ReadAllBytes(filepath);
                form.AddBinaryData("filedata", bytes);
            }
        }
    }

    public void PostSessionToServer()
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> pair in _session)
        {
            form.AddField(pair.Key, pair.Value);
        }
        UploadSettingsToServer(form);
        WWW www = new WWW(_url, form);
        Singleton<GameManager>.Instance.StartCoroutine(WaitForRequest(www));
    }


    private IEnumerator WaitForRequest(WWW www)
    {
        // A null error means the request succeeded.
        yield return www;
        if (www.error == null)
        {
            Debug.Log("Send statistic to server Ok: " + www.text);
            EventData eData = new EventData("OnStatisticSendOk");
            Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendOk(eData);
        }
        else
        {
            Debug.Log("Send statistic to server Error: " + www.error);
            EventData eData = new EventData("OnStatisticSendFail");
            Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendFail(eData);
        }
    }
}
