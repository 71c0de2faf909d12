using UnityEngine;

/// <summary>
/// Bonjour.
/// </summary>
public class Bonjour
{
	/// <summary>
	/// Opens the BBS.
	/// </summary>
	public static void OpenBBS()
	{
	}

    /// <summary>
    /// Open Feedback.
    /// </summary>
    public static void OpenFeedback()
    {
    }
}
