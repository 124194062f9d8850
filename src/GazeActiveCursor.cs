/*
 * Shows a cursor object for a limited time after each Show call: Update keeps it active while the
 * time since the last start is under showTime seconds, then hides it.
 */
using System;
using UnityEngine;

public class GazeActiveCursor : MonoBehaviour
{

    public static GazeActiveCursor Instance;
    public GameObject cursorObject;

    DateTime startTime;
    bool showing;
    public double showTime = 4;

    // Use this for initialization
    void Awake()
    {
        // Show reaches the object only through this static field, so calls made before Awake do
        // nothing.
        Instance = this;
        startTime = System.DateTime.Now;
        cursorObject.SetActive(false);

    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (showing)
        {
            // With showTime 4, a start 3 seconds ago keeps the cursor on, and 5 seconds ago hides
            // it.
            if ((System.DateTime.Now - startTime).TotalSeconds < showTime)
            {
                cursorObject.SetActive(true);
            }
            else
            {
                cursorObject.SetActive(false);
                showing = false;
            }
        }
    }

    public void ShowAtTime(DateTime t)
    {
        // A call while already showing restarts the window from t.
        startTime = t;
        showing = true;
    }

    public static void Show()
    {
        if (Instance != null)
            Instance.ShowAtTime(System.DateTime.Now);
    }
}
