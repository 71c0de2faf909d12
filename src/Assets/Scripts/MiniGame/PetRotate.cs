/*
 * Tweens a pet over a fixed duration: PetMove moves a point across the ground, PetView blends a
 * pair of values, and PetRotate turns a heading and optionally advances along it. Each type's
 * Setup stores a start, a target and a duration, and sets enable. Each Update is called with the
 * frame time, accumulates it in saveTime, and interpolates linearly. Once the duration is passed,
 * Update snaps to the target, clears enable and returns false. The delta fields hold the change
 * made by the latest Update.
 */
using UnityEngine;

class PetMove
{
    public bool enable;

    public Vector2 srcPos = Vector2.zero;

    public Vector2 curPos = Vector2.zero;

    public Vector2 destPos = Vector2.zero;

    public Vector2 deltaPos = Vector2.zero;

    public float destTime;

    public float saveTime;

    /// <summary>
    /// Y is dropped and X/Z become the 2D plane. The duration is distance divided by speed, so a
    /// 6-unit move at speed 2 takes 3 seconds.
    /// </summary>
    public void Setup(Vector3 src, Vector3 dest, float speed)
    {
        srcPos = new Vector2(src.x, src.z);
        destPos = new Vector2(dest.x, dest.z);
        curPos = src;
        deltaPos = Vector2.zero;

        float len = Vector2.Distance(srcPos, destPos);
        destTime = len / speed;
        saveTime = 0;
        enable = true;
    }

    /// <summary>
    /// The target is the start point plus the normalized direction times speed times time. A
    /// direction of (3,0,4) with speed 2 over 1.5 seconds moves by (1.8, 2.4) in X/Z.
    /// </summary>
    public void Setup(float time, Vector3 src, Vector3 dir, float speed)
    {
        srcPos = new Vector2(src.x, src.z);
        destPos = new Vector2(dir.x, dir.z);
        destPos.Normalize();
        destPos *= speed * time;
        destPos += srcPos;
        curPos = src;
        deltaPos = Vector2.zero;

        destTime = time;
        saveTime = 0;
        enable = true;
    }

    /// <summary>
    /// The snap happens on the first frame after the duration is passed. The final deltaPos carries
    /// whatever distance was left.
    /// </summary>
    public bool Update(float deltaTime)
    {
        saveTime += deltaTime;
        Vector2 last = curPos;
        if (saveTime > destTime)
        {
            curPos = destPos;
            deltaPos = curPos - last;
            enable = false;
            return false;
        }
        float factor = saveTime / destTime;
        curPos = Vector2.Lerp(srcPos, destPos, factor);
        deltaPos = curPos - last;
        return true;
    }

    /// <summary>
    /// The height is taken from the caller, and the stored Y is used as world Z.
    /// </summary>
    public Vector3 GetPos(Vector3 pos)
    {
        return new Vector3(curPos.x, pos.y, curPos.y);
    }
}

/// <summary>
/// Same timed linear blend as PetMove, applied to a pair of values such as two rotation angles.
/// </summary>
class PetView
{
    public bool enable;

    public Vector2 curRot = Vector2.zero;

    public Vector2 srcRot = Vector2.zero;

    public Vector2 destRot = Vector2.zero;

    public Vector2 deltaRot = Vector2.zero;

    public float destTime;

    public float saveTime;

    public void Setup(Vector2 src, Vector2 dst, float speed)
    {
        srcRot = src;
        curRot = srcRot;
        destRot = dst;
        float len = Vector2.Distance(srcRot, destRot);
        destTime = len / speed;
        saveTime = 0;
        enable = true;
    }
    public bool Update(float deltaTime)
    {
        saveTime += deltaTime;
        Vector2 last = curRot;
        if (saveTime > destTime)
        {
            curRot = destRot;
            deltaRot = curRot - last;
            enable = false;
            return false;
        }
        // The factor is the elapsed fraction of the duration, computed in double before being
        // applied to each component.
        double factor = saveTime * 10000 / (destTime * 10000);
        curRot.x = (float)((destRot.x - srcRot.x) * factor + srcRot.x);
        curRot.y = (float)((destRot.y - srcRot.y) * factor + srcRot.y);
        deltaRot = curRot - last;
        return true;
    }
}

/// <summary>
/// Turns a heading in radians, where angle 0 points along +Y of the plane (world Z), and can move
/// forward along the turning heading to trace an arc.
/// </summary>
class PetRotate
{
    public bool enable;

    public Vector2 curPos = Vector2.zero;

    public Vector2 curDir = new Vector2(0, 0);

    public Vector2 deltaPos = Vector2.zero;

    public float srcRot;

    public float curRot;

    public float destRot;

    public float deltaRot;

    public float destTime;

    public float lineSpeed;

    public float saveTime;

    public bool rewind;

    public void Setup(Vector2 pos, float rot, float angle, float speed, float radius)
    {
        curPos = new Vector2(pos.x, pos.y);
        srcRot = rot;
        curRot = rot;
        curDir.y = Mathf.Cos(curRot);
        curDir.x = Mathf.Sin(curRot);
        deltaPos = Vector2.zero;
        destRot = rot + angle;
        lineSpeed = speed;

        // With both speed and radius positive, the duration is the arc length over speed. For
        // example, an angle of π/2 at radius 2 and speed 1 takes about 3.14 s.
        if (speed > 0 && radius > 0)
        {
            destTime = Mathf.Abs(angle) * radius / speed;
            rewind = false;
        }
        else
        {
            lineSpeed = 0;
            // Without forward motion the turn runs at π radians per second. rewind becomes true
            // for turns longer than 0.5 s, that is, wider than π/2; a turn of π takes 1 s.
            destTime = Mathf.Abs(angle) / Mathf.PI;
            rewind = destTime > 0.5f;
        }

        saveTime = 0;
        enable = true;
    }

    public bool Update(float deltaTime)
    {
        saveTime += deltaTime;
        float last = curRot;
        if (saveTime > destTime)
        {
            curRot = destRot;
            deltaRot = curRot - last;
            curDir.y = Mathf.Cos(curRot);
            curDir.x = Mathf.Sin(curRot);
            enable = false;
            return false;
        }
        // The heading is interpolated linearly, and the direction vector is rebuilt from it each
        // frame.
        curRot = (destRot - srcRot) * (saveTime / destTime) + srcRot;
        deltaRot = curRot - last;
        curDir.y = Mathf.Cos(curRot);
        curDir.x = Mathf.Sin(curRot);
        // Position advances only on frames before the snap, by one frame of speed along the
        // current heading.
        if (lineSpeed > 0)
        {
            deltaPos = curDir.normalized * deltaTime * lineSpeed;
            curPos += deltaPos;
        }
        return true;
    }

    /// <summary>
    /// A turn in place leaves the caller's position unchanged.
    /// </summary>
    public Vector3 GetPos(Vector3 pos)
    {
        if (lineSpeed > 0)
            return new Vector3(curPos.x, pos.y, curPos.y);
        else
            return pos;
    }
}
