/*
 * Empty component with no members; its name matches the ads library's class.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Advertisement : MonoBehaviour
{
}
