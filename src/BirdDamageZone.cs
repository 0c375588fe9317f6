/*
 * Raises Damaged when a collider tagged PrincessAttackZone enters this trigger; Bird listens for
 * it to start its hurt state.
 */
using System;
using AssemblyCSharp;
using UnityEngine;


public class BirdDamageZone : MonoBehaviour {
	public static BirdDamageZone Instance;
	public Action Damaged;

	void Awake() {
		Instance = this;
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.tag == "PrincessAttackZone") {
			Damaged ();
		}
	}
}
