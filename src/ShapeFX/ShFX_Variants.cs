/*
 * Empty marker component, at most one per object, always paired with a ParticleSystem.
 */
using UnityEngine;

namespace ShapeFX
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ParticleSystem))]
    public class ShFX_Variants : MonoBehaviour
    {
    }
}
