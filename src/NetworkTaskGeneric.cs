/*
 * A network task whose Connect runs the shared request cycle for the action given at construction.
 */
using System.Collections;

public class NetworkTaskGeneric : NetworkTaskBase
{
    public NetworkTaskGeneric(string action) {
        Action = action;
    }
    public string Action { get; set; }

    public override IEnumerator Connect()
    {
        return ConnectBase(Action);
    }

}
