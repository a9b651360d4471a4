namespace tallenor
{
    /// <summary>
    /// abstract class for different value validators (e.g. signed and unsigned numbers, phone numbers etc. )
    /// </summary>
    public abstract class TalleNorValueValidator
    {
        /// <summary>
        /// must be implemented by inherited classes
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        abstract public string ValidateValue(string val);
    }


    /// <summary>
    /// validator for float numbers 
    /// </summary>
    public class FloatValidator : TalleNorValueValidator
    {
        /// <summary>
        /// only allows digits and the first decimal separator of value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public override string ValidateValue(string val)
        {
            string retval = "";
            char c;
            bool DecSepUsed = false;
            char DecimalSeparator = tallenor.ValueFormatter.DecimalSeparator;

            for (int i = 0; i < val.Length; i++)
            {
                c = val[i];

                // Only ASCII digits 0-9 lie between '/' and ':'. The separator is kept only while
                // DecSepUsed is still false, so just its first occurrence survives.
                if ((c > '/' && c < ':') || (c == DecimalSeparator && !DecSepUsed)) retval += c;
                // The flag must be set after the check above. Setting it first would drop the
                // first separator as well. With ',' as separator, "1,2,3" becomes "1,23".
                if (c == DecimalSeparator) DecSepUsed = true;
            }

            return retval;
        }
    }


    /// <summary>
    /// validator for unsigned numbers 
    /// </summary>
    public class UintValidator : TalleNorValueValidator
    {
        /// <summary>
        /// only allows digits
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public override string ValidateValue(string val)
        {
            string retval = "";

            foreach (char c in val)
            {
                // Keeps only ASCII digits, so "-12a3" becomes "123" and empty input returns "".
                if (c > '/' && c < ':') retval += c;
            }

            return retval;
        }
    }

    /// <summary>
    /// validator for unsigned numbers with alternative expression 
    /// </summary>
    public class UintValidatorEx : TalleNorValueValidator
    {
        string m_additionally = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="additionally">alternative expression allowed without numbers</param>
        public UintValidatorEx(string additionally)
        {
            m_additionally = additionally;
        }

        /// <summary>
        /// allows the alternative expression, otherwise only digits
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public override string ValidateValue(string val)
        {
            string retval = "";

            // Only an exact match of the whole value passes the alternative expression through
            // unchanged. A partial match such as "abc1" falls back to digit filtering and yields
            // "1".
            if (m_additionally != "" && val == m_additionally)
            {
                retval = val;
            }
            else
            {
                foreach (char c in val)
                {
                    if (c > '/' && c < ':') retval += c;
                }
            }

            return retval;
        }
    }


    /// <summary>
    /// validator for phone and IMSI numbers (signed)
    /// </summary>
    public class NumberValidator : TalleNorValueValidator
    {
        /// <summary>
        /// only allows digits, -,(,),/,~ and a leading character (+)
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public override string ValidateValue(string val)
        {
            string retval = "";
            char c;
            bool PlusUsed = false;

            for (int i = 0; i < val.Length; i++)
            {
                c = val[i];

                if (c > '/' && c < ':') retval += c;
                else if ((c == '-') || (c == '(') || (c == ')') || (c == '/') || (c == '~')) retval += c;
                else if ((i == 0) && c == '+' && !PlusUsed) retval += c;
                if (c == '+') PlusUsed = true;
            }

            return retval;
        }
    }

}
