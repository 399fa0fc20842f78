/*
 * Trigger subtype with no behaviour of its own, listed in the component menu for cutscenes.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Trigger/Manual Trigger (For Cutscenes)")]
public class ManualTrigger : Trigger
{
}
