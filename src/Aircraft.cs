/*
 * Holds one aircraft's data as public fields of a class marked Serializable, with no methods,
 * constructor or checks of its own. Fields that are never set keep the C# defaults: zero for
 * numbers, false for flags and null for strings and arrays.
 */
using System;

/**
 * Class for holding Aircraft data
 */
[System.Serializable]
public class Aircraft
{
    public int Id;
    public int Rcvr;
    public bool HasSig;
    public int Sig;
    public String Icao;
    public bool Bad;
    public String Reg;
    public String FSeen;
    public int TSecs;
    public int CMsgs;
    public int Alt;
    public int GAlt;
    public float InHg;
    public int AltT;
    public String Call;
    public float Lat;
    public float Long;
    public int PosTime;
    public bool Mlat;
    public bool Tisb;
    public float Spd;
    public float Trak;
    public bool TrkH;
    public String Type;
    public String Mdl;
    public String Man;
    public int CNum;
    public String From;
    public String To;
    /// <summary>
    /// Stops and Cot are the only array fields. Both stay null until assigned, so code that reads
    /// them must check for null before indexing or looping.
    /// </summary>
    public String[] Stops;
    public String Op;
    public int Sqk;
    public bool Help;
    public int Vsi;
    public int VsiT;
    public float Dst;
    public float Brng;
    public int WTC;
    public int Species;
    public int Engines;
    public int EngType;
    public int EngMount;
    public bool Mil;
    public String Cou;
    public bool HasPic;
    public bool Interested;
    public int FlightsCount;
    public bool Gnd;
    public int SpdTyp;
    public bool CallSus;
    public int Trt;
    public int Year;
    public float[] Cot;
}
