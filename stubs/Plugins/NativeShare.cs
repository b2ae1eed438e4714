// Stand-in for the NativeShare plug-in (outside code): the phone's share sheet. Share logs
// "share: <files>" and the text, if any, instead of opening the sheet.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    private readonly List<string> files = new List<string>();
    private string text = "";

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        Debug.Log("share: " + string.Join(", ", files) + (text.Length > 0 ? " \"" + text + "\"" : ""));
    }
}
