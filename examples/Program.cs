/*
 * Connects a TPGEContainer and exits with code 1 if the database cannot be reached. Otherwise it
 * sets the own latitude, longitude, altitude, heading and Mode S address, then prints each value
 * it reads back.
 */
using System;
using TPGEContainers;

namespace Example
{
    public static class Program
    {
        public static int Main()
        {
            TPGEContainer container = new TPGEContainer();
            bool connected = container.IsConnectedToDB();
            Console.WriteLine("Connected to TPGE: " + connected);
            if (!connected)
            {
                return 1;
            }

            container.SetOwnLatitude(48.3538);
            container.SetOwnLongitude(11.7861);
            container.SetOwnAltitude(35000);
            container.SetOwnHeading(270.5);
            container.SetOwnModeSAddress(0x4840D6);

            Console.WriteLine("Own latitude:  " + container.GetOwnLatitude());
            Console.WriteLine("Own longitude: " + container.GetOwnLongitude());
            Console.WriteLine("Own altitude:  " + container.GetOwnAltitude());
            Console.WriteLine("Own heading:   " + container.GetOwnHeading());
            // X6 pads the address to six upper-case hex digits, so 0x4840D6 prints as 4840D6.
            Console.WriteLine("Own address:   " + container.GetOwnModeSAddress().ToString("X6"));
            return 0;
        }
    }
}
