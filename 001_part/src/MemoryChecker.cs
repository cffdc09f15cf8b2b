/*
 * A MonoBehaviour with no members; adding it to an object changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;

public class MemoryChecker : MonoBehaviour
{
}
