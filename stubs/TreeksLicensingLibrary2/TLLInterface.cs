// Stand-in for the licence server's client (TreeksLicensingLibrary2), which isn't served here.
// It reaches no server and refuses every activation: no key, date or setting makes it answer "OK".
namespace TreeksLicensingLibrary2.EasyIntegration
{
    public class TLLInterface
    {
        private const string Refusal = "Activation refused: this build has no licence server.";

        public TLLInterface(byte[] licenceData, string key)
        {
        }

        public string ActivateHWID() => Refusal;

        public string ActivateSerial(string serial, string a, string b, string c) => Refusal;
    }
}
