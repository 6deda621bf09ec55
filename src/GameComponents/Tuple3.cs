/*
 * Holds three values of independent types in mutable properties, so callers can keep them together
 * and change any one of them later.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace test.GameComponents
{
    public class Tuple3<T1, T2, T3>
    {
        T1 _item1;

        T2 _item2;

        T3 _item3;

        public T1 Item1
        {
            get { return _item1; }
            set { _item1 = value; }
        }

        public T2 Item2
        {
            get { return _item2; }
            set { _item2 = value; }
        }

        public T3 Item3
        {
            get { return _item3; }
            set { _item3 = value; }
        }

        /// <summary>
        /// The constructor assigns through the properties, and each property reads or writes its
        /// backing field directly.
        /// </summary>
        public Tuple3(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }
    }
}
