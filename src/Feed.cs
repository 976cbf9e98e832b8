using System;

/**
 * Class for holding feed data
 */
[System.Serializable]
public class Feed
{
    /// <summary>
    /// Serializable so Unity and JSON utilities can fill the fields by name.
    /// </summary>
    public int id;
    public string name;
    public bool polarPlot;
}
