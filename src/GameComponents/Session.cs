/*
 * Exposes one static Camera, created once and shared by all callers through Session.Camera.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

using test.TileEngine;

namespace test.GameComponents
{
    public class Session : Object
    {
        public Session()
        {

        }
        public static Camera Camera = new Camera();

    }
}
