using SecureLib;

namespace nsSongData
{
    // Confirmation result
    public enum ConfirmationResult {Yes, No, Cancel}

    // 12 notes
    public enum eNote { C, Cd, D, Eb, E, F, Fd, G, Gd, A, Bb, B };
}
