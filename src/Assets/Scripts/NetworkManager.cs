using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace SplashRoyale {
public class NetworkManager : MonoBehaviour
{
    [NonSerialized]
    public static NetworkManager Instance;
    UdpClient UdpClient;
    public int Port;
    public string RemoteIp;
    void Awake()
    {
        // A duplicate removes only this component, not its GameObject, and never opens a socket.
        if (Instance == null)
        {
            Instance = this;
            UdpClient = new UdpClient();
        }
        else
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        // Null for a duplicate that never created a client.
        if (UdpClient != null)
            UdpClient.Close();
    }
    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Connect sets the default destination, which Send without an endpoint requires.
        UdpClient.Connect(RemoteIp, Port);
        //Sends a message to the host to say that I'm here
        byte[] sendBytes = Encoding.ASCII.GetBytes("Is anybody there?");
        UdpClient.Send(sendBytes, sendBytes.Length);
        //IPEndPoint object will allow us to read datagrams sent from any source.
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
        // Waits, frame after frame, until a message returns on this socket from a remote host.
        while (UdpClient.Available == 0)
            yield return null;
        // Receive is reached only once data is waiting, so it returns without blocking the main
        // thread.
        Byte[] receiveBytes = UdpClient.Receive(ref RemoteIpEndPoint);
        string returnData = Encoding.ASCII.GetString(receiveBytes);

        // uses the IPEndPoint object to determine which of these two hosts responded.
        Debug.Log("This is the message you received " +
                    returnData);
        Debug.Log("This message was sent from " +
                    RemoteIpEndPoint.Address.ToString() +
                    " on their port number " +
                    RemoteIpEndPoint.Port.ToString());
    }
}
}
