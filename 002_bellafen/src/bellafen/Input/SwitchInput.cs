using System;
using UnityEngine;

namespace bellafen.Input {

    /// <summary>
    /// Identification to map a logical input to a physical input.
    /// </summary>
    public struct SwitchInput : System.IEquatable<SwitchInput> {

        /// <summary>
        /// Separator used in the serialized string.
        /// </summary>
        public const char SEPARATOR = '|';

        /// <summary>
        /// The source device.
        /// </summary>
        public string source;

        /// <summary>
        /// The name of the input on the source device.
        /// </summary>
        public string name;

        public bool isLinear;

        /// <summary>
        /// 1, -1, or 0 when no direction is set. It is read only when isLinear is true.
        /// </summary>
        public int linearSign;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="name">Name</param>
        public SwitchInput(string source, string name, bool isLinear = false) {
            this.source = source;
            this.name = name;
            this.isLinear = isLinear;
            this.linearSign = 0;
        }

        public SwitchInput Positive() {
            // The struct is copied, so this instance keeps its own sign.
            SwitchInput copy = this;
            copy.linearSign = 1;
            return copy;
        }

        public SwitchInput Negative() {
            SwitchInput copy = this;
            copy.linearSign = -1;
            return copy;
        }

        public float TakeSign(float input) {
            if (!isLinear) {
                return input;
            } else {
                // For a linear input the reading is flipped by linearSign and negatives clamp to
                // zero. With sign -1, a reading of -0.7 gives 0.7 and 0.4 gives 0. With sign 0 the
                // result is always 0.
                return Mathf.Max(0, input * linearSign);
            }
        }

        /// <summary>
        /// Indicates if the associated input is correctly setup.
        /// </summary>
        public bool IsDefined {
            get {
                return source != null && name != null;
            }
        }

        /// <summary>
        /// Two mappings are equal if both their source and name are equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is SwitchInput)) {
                return false;
            }
            return this.Equals((SwitchInput)obj);
        }

        /// <summary>
        /// Two mappings are equal if both their source and name are equal.
        /// </summary>
        public bool Equals(SwitchInput other) {
            // linearSign counts only for linear inputs, so two binary inputs with different signs
            // still compare equal.
            return 
                source == other.source && name == other.name &&
                isLinear == other.isLinear &&
                (!isLinear || linearSign == other.linearSign);
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        public override int GetHashCode() {
            // Equal inputs always share source and name, so hashing only those two stays
            // consistent with Equals.
            return (source != null ? source.GetHashCode() : 0) ^ (name != null ? name.GetHashCode() : 0);
        }

        /// <summary>
        /// Serialize this instance.
        /// </summary>
        public string Serialize() {
            string mode = "binary";
            if (isLinear) {
                string sign = string.Empty;
                if (linearSign != 0) {
                    sign = (linearSign < 0 ? "-" : "+");
                }
                mode = "linear" + sign;
            }
            // The layout is source|mode|name, e.g. "pad|linear-|LeftX". Deserialize expects
            // exactly three parts, so a separator inside source or name cannot be read back.
            return string.Format("{1}{0}{2}{0}{3}",
                SEPARATOR.ToString(), source, mode, name);
        }

        /// <summary>
        /// Deserialize a SwitchInput instance.
        /// </summary>
        /// <param name="input">Input string.</param>
        public static SwitchInput Deserialize(string input) {
            var parts = input.Split(SEPARATOR);
            if (parts.Length != 3) {
                throw new System.Exception("Invalid input identifier: " + input);
            }
            bool isLinear = false;
            int sign = 0;
            // Any mode other than "binary" counts as linear. The sign comes from the last
            // character only, and without + or - it stays 0.
            if (parts[1] != "binary") {
                isLinear = true;
                char last = parts[1][parts[1].Length - 1];
                if (last == '+') {
                    sign = +1;
                } else if (last == '-') {
                    sign = -1;
                }
            }
            return new SwitchInput(parts[0], parts[2], isLinear) { linearSign = sign };
        }

        public override string ToString() {
            if (isLinear) {
                return string.Format("[{0}: {1} (linear: {2})]", source, name, linearSign);
            } else {
                return string.Format("[{0}: {1}]", source, name);
            }
        }

        /// <summary>
        /// Implements the == operator.
        /// </summary>
        public static bool operator ==(SwitchInput input1, SwitchInput input2) {
            return input1.Equals(input2);
        }

        /// <summary>
        /// Implements the != operator.
        /// </summary>
        public static bool operator !=(SwitchInput input1, SwitchInput input2) {
            return !input1.Equals(input2);
        }
        
    }
}
