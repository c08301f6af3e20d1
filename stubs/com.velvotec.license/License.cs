// Stand-in for the maker's licence verification, which cannot be had: it reads the licence file
// (name1|name2|type|key|end date|) and always refuses it.
using System;
using System.IO;

namespace com.velvotec.license {
    public class License {
        private readonly string checkMessage;

        public License(string path, string product) {
            try {
                string[] fields = File.ReadAllText(path).Split('|');
                checkMessage = $"The {product} license of '{fields[0]}' could not be verified: "
                    + "this build has no license verification, so no license is accepted.";
            }
            catch (Exception ex) {
                checkMessage = $"The license file could not be read: {ex.Message}";
            }
        }

        public bool checklicenseKeyOK() {
            return false;
        }

        public string getCheckMessage() {
            return checkMessage;
        }
    }
}
