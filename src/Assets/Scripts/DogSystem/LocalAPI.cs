/*
 * Static platform hooks; the only one with behaviour passes the first map position's id to
 * DogMgr.OnMapVisit.
 */
using UnityEngine;

public class LocalAPI
{
    public static void OpenMapView()
    {
    }

    public static void OpenVoiceRecord()
    {
    }

    public static void SetPosList(int idx, int id, string name, float longitude, float latitude, string head)
    {
        // Only index 0 triggers a visit, with the id passed as its decimal string; other indices
        // are ignored.
        if (idx == 0)
        {
            DogMgr.Instance().OnMapVisit(id.ToString());
        }
    }

    public static void GetMotionInfo()
    {
    }

    public static _MotionInfo GetAccelerometer()
    {
        _MotionInfo info = new _MotionInfo();

        return info;
    }

    public static _MotionInfo GetGyroscope()
    {
        _MotionInfo info = new _MotionInfo();
        return info;
    }

    public static void UploadHeadImage(string url, string sessionId)
    {
    }
}
