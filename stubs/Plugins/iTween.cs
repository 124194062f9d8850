// Stand-in for the iTween tweening plug-in: only Stop, which ends the tweens on an object.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
            Destroy(tween);
    }
}
