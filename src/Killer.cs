/*
 * Empty marker component; a ColorPlayer that collides with a collider carrying it dies.
 */
using UnityEngine;

public class Killer : MonoBehaviour
{
    
}
