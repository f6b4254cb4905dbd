/*
 * Sends each first-time-user step as an analytics event at most once, tracking completion in a
 * saved FTUEData record. sendCustomFTUEEvent stamps the event data with the time since startup and
 * asks isStepCompleted whether the step was already sent. If not, it sends the event and marks the
 * step through setStepCompleted. The record is created on the first mark with all twelve steps
 * unset, so before any send every check answers false.
 */
using System.Collections.Generic;
using GameEventSystem;
using UnityEngine;

public static class CustomAnalytics
{
    /// <summary>
    /// Key under which each event's data carries Time.realtimeSinceStartup; it is not one of the
    /// tracked steps.
    /// </summary>
    public  const string FTUE_TIME="Time";
    public  const string FTUE_INSTALL="FTUE Install";
    public  const string FTUE_MENU_SHOWN="FTUE Menu Shown";
    public  const string FTUE_START_CLICKED="FTUE Start clicked";
    public  const string FTUE_ROUND_1_STARTED="FTUE Game Started";
    public  const string FTUE_RESULTPLATE_SHOWN="FTUE Result Plate shown";
    public  const string FTUE_RESTART_CLICKED="FTUE Restart Clicked";
    public  const string FTUE_INTERSTITIAL_SHOWN="FTUE Interstitial Shown";
    public  const string FTUE_INTERSTITIAL_RESUMED="FTUE Interstitial Resumed";
    public  const string FTUE_ROUND_2_STARTED="FTUE Round 2 Started";
    public  const string FTUE_ROUND_3_STARTED="FTUE Round 3 Started";
    public  const string FTUE_ROUND_4_STARTED="FTUE Round 4 Started";
    public  const string FTUE_ROUND_5_STARTED="FTUE Round 5 Started";
    
    /// <summary>
    /// Key of the FTUEData record within the save system created below.
    /// </summary>
    public  static string saveKey="FTUEData";
    private static readonly SaveSystem saveSystem=new SaveSystem("FTUE");
    
    public static void sendCustomFTUEEvent(string evt,Dictionary<string,object> evtData=null)
    {
        // A supplied dictionary gets the time key written into it; otherwise a new dictionary
        // holds only that entry.
        Dictionary<string, object> eventData = evtData?._A(x => x[FTUE_TIME] = Time.realtimeSinceStartup) ??
                                                          new Dictionary<string, object>()
                                                              {
                                                                  [FTUE_TIME] = Time.realtimeSinceStartup
                                                              };
        
        // Steps already marked are dropped without sending, and so is every step once flowFinished
        // is set.
        if( isStepCompleted(evt)) return; 
        
        EventManager.Send(new AnalyticsEventBuilder()
                          .setTypeString(evt)
                          .addData(eventData)
                          .build());
        setStepCompleted(evt);
    }

    private static FTUEData createNewFTUEData()
    {
        FTUEData ftueData=new FTUEData();
        ftueData.steps.Add(new FTUEElement(FTUE_INSTALL,false));
        ftueData.steps.Add(new FTUEElement(FTUE_MENU_SHOWN,false));
        ftueData.steps.Add(new FTUEElement(FTUE_START_CLICKED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_ROUND_1_STARTED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_RESULTPLATE_SHOWN,false));
        ftueData.steps.Add(new FTUEElement(FTUE_RESTART_CLICKED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_INTERSTITIAL_SHOWN,false));
        ftueData.steps.Add(new FTUEElement(FTUE_INTERSTITIAL_RESUMED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_ROUND_2_STARTED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_ROUND_3_STARTED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_ROUND_4_STARTED,false));
        ftueData.steps.Add(new FTUEElement(FTUE_ROUND_5_STARTED,false));
        ftueData.flowFinished=false;
                        
        // Saved at once, so the fresh record is stored before the caller marks its step.
        saveSystem.SetValue(saveKey,ftueData);
        return ftueData;
    }

    private static bool isStepCompleted( string key )
    {
        FTUEData ftueData=saveSystem.GetValue<FTUEData>(saveKey);
        
        // No saved record yet means nothing has been sent.
        if(ftueData==null) return false;
        
        //ftue flow Completed no need to continue
        if( ftueData.flowFinished) return true; 
                
        //already processed
        foreach( FTUEElement el in ftueData.steps)
        {
            // The first entry with a matching id decides; ids not in the list fall through to
            // false.
            if( key == el.evtId) return el.completed;
        }
        
        //we are currently processing this evt
        return false;
    }

    private static void setStepCompleted( string key )
    {
        // The first mark creates the record with every step unset.
        FTUEData ftueData=saveSystem.GetValue<FTUEData>(saveKey) ?? createNewFTUEData();
        
        //ftue flow Completed no need to continue
        if( ftueData.flowFinished) return; 
        
        foreach( FTUEElement el in ftueData.steps)
        {
            if (key != el.evtId) continue;
            el.completed = true;
            Debug.Log($"Set completion of: {key} with value: {el.completed}");
        }
        
        // A key that matches no step changes nothing, though the record is still saved.
        saveSystem.SetValue(saveKey,ftueData);
    }
}
