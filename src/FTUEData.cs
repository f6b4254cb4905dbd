/*
 * Saved FTUE progress: each step's event id with a completion flag, plus a flag that ends the
 * whole flow.
 */
using System.Collections.Generic;

public class FTUEElement
{
    public string evtId;
    public bool completed;

    public FTUEElement(string eventId,bool compl)
    {
        evtId = eventId;
        completed = compl;
    }
}

public class FTUEData
{
    public bool flowFinished;
    public readonly List<FTUEElement> steps=new List<FTUEElement>();
}
