/*
 * Holds the version as three const ints, here 2.10.0; consts are copied into calling code when it
 * compiles.
 */
namespace EvtaRel {
    public static class Version {
        public const int Major = 2;

        public const int Minor = 10;
        
        public const int Patch = 0;
    }
}
