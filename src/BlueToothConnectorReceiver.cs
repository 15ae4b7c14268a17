/*
 * Empty MonoBehaviour that BlueToothConnector.Start attaches beside the connector.
 */
using UnityEngine;
using static Mirabex.Data;

public class BlueToothConnectorReceiver : MonoBehaviour, IManager
{
	
}
