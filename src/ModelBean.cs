/*
 * Pairs a settable body GameObject with a head GameObject for one model.
 */
using UnityEngine;

public interface ModelBean
{
	GameObject Body { get; set; }
	GameObject Head { get; set; }

}
