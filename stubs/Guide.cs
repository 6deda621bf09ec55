// Stand-in for XNA's Guide.IsTrialMode, the Xbox Live Marketplace purchase check, which MonoGame
// does not have. The game here is unpaid: it stays in trial mode unless a test says otherwise.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("test.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool isTrialMode = true;

        /// <summary>
        /// True (trial, not bought). Only the test assembly can set it.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }
    }
}
