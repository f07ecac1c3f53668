/*
 * Holds three bone object references set in the editor, with no behaviour of its own.
 */
using UnityEngine;

public class RailStand : MonoBehaviour {

	public GameObject tipBoneOne;
	public GameObject tipBoneTwo;


	public GameObject BottomBone;


}
