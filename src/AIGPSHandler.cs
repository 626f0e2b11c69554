/*
 * Drives a GPS trail for an AI vehicle. SetDestination arms the component; each Update then waits
 * until the NavMeshAgent has finished a complete path, reads the path stored on SelfAI, measures
 * it corner by corner and, when DrawLines is set, copies the raised corners into the LineRenderer.
 * DisableGPS switches the trail and component off and stops the agent, and the next armed Update
 * resumes it. Trail width follows the minimap zoom level.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class AIGPSHandler : MonoBehaviour
{
    public NavMeshAgent NavAgent;
    public AIHandler SelfAI;
    public bool DrawLines;
    public LineRenderer GPSTrail;

    public bool ValidDestination
    {
        get { return _ValidDestination; }
        private set { _ValidDestination = value; }
    }
    public bool IsPathReady { get; private set; }
    public float DistToNextCorner { get; private set; }

    private bool _ValidDestination;

    private bool HasUpdatedOnce;
    private bool NeedsUpdatingPerFrame = true;
    /// <summary>
    /// Lifts every trail point 10 units on y so the line sits above the ground.
    /// </summary>
    private Vector3 GPSHeightAdjustment = new Vector3(0, 10, 0);
    /// <summary>
    /// Starts true so the first armed Update resumes the agent; DisableGPS sets it back to true.
    /// </summary>
    private bool IsNavAgentPaused = true;

public void doSub(){
	GPSTrail.enabled = true;
}
    /// <summary>
    /// Re-enables the trail and component and clears the path flags, so Update waits for the
    /// agent's path again before redrawing.
    /// </summary>
    public void SetDestination(Vector3 Destination)
    {
		GPSTrail.enabled = true;

        enabled = true;

        NeedsUpdatingPerFrame = true;
        HasUpdatedOnce = false;
        IsPathReady = false;
    }

    private IEnumerator SetPathDrawnState()
    {
        yield return new WaitForEndOfFrame();
    }

    public void DisableGPS()
    {
        GPSTrail.enabled = false;
        enabled = false;
        NavAgent.Stop();
        IsNavAgentPaused = true;
    }

    void Update()
    {
        if (!StateManager.shouldThingsTick)
        {
            return;
        }
        // With DrawLines on, the trail must have been enabled by SetDestination or doSub, or
        // nothing below runs.
        if (GPSTrail.enabled == false && DrawLines)
        {
            return;
        }

        if (DrawLines && MinimapManager.Instance != null)
        {
            GPSTrail.startWidth = MinimapManager.Instance.ZoomLevel;
            GPSTrail.endWidth = MinimapManager.Instance.ZoomLevel;
        }

        if (!NeedsUpdatingPerFrame && HasUpdatedOnce) //neccecary two bool due to update per frame not ever setting again
        {
            return;
        }

        if (IsNavAgentPaused)
        {
            NavAgent.Resume();
            IsNavAgentPaused = false;
        }

        if (!IsPathReady)
        {

            // Until the agent reports a finished, complete path, each frame returns here and draws
            // nothing.
            if (!NavAgent.pathPending && NavAgent.pathStatus == NavMeshPathStatus.PathComplete)
            {
                IsPathReady = true;
            }
            else
            {
                IsPathReady = false;
                return; //prevent update until ready
            }

        }

        // Corners come from SelfAI.StoredPath rather than from the agent, so this path's own
        // status is checked separately below.
        NavMeshPath NavPath = SelfAI.StoredPath;

        if (NavPath.status != NavMeshPathStatus.PathComplete)
        {
            return; //can happen but will be updated next time the position updates
        }
        if (NavPath.corners.Length == 0)
        {
            return; //can happen but will be updated next time the position updates
        }

        if (DrawLines)
        {
            GPSTrail.numPositions = NavPath.corners.Length;
        }

        float TempTotalPathDistance = 0;

        //Looping through each path node and adding the difference
        for (int i = 0; i < NavPath.corners.Length; i++)
        {

            if (i > 0)
            {
                TempTotalPathDistance += Vector3.Distance(NavPath.corners[i - 1], NavPath.corners[i]);
            }

            // DistToNextCorner is the length of the first segment: corners (0,0,0), (3,0,4),
            // (3,0,10) give 5 at i == 1, while the running total goes on to 11. A path with one
            // corner leaves the previous value in place.
            if (i == 1) //next pass 
            {
                DistToNextCorner = TempTotalPathDistance;
            }

            if (DrawLines)
            {
                GPSTrail.SetPosition(i, NavPath.corners[i] + GPSHeightAdjustment);
            }

        }

        StartCoroutine(SetPathDrawnState());
        HasUpdatedOnce = true;
    }
}
