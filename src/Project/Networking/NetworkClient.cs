/*
 * A Socket.IO client component whose Start and Update only run the base logic, plus a static
 * ClientID shared by all code.
 */
using SocketIO;
using UnityEngine;

namespace Project.Networking
{
    public class NetworkClient : SocketIOComponent
    {
        // Client ID
        public static string ClientID { get; set; }

        #region Methods
        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }


        #endregion
    }
}
