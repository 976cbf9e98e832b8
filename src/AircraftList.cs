using System;

/**
 * Class for holding one aircraft feed response
 */
[System.Serializable]
public class AircraftList
{
    public Aircraft[] acList;
    public Feed[] feeds;
}
