/*
 * Unity component that holds an AIHandler reference; its collision callback does nothing.
 */
using UnityEngine;

public class AICrashHandler : MonoBehaviour
{
    public AIHandler SelfAIHandler;

    private void OnCollisionEnter(Collision Obj)
    {
    }
}
