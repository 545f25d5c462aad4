/*
 * Returns the text of an enum value's DescriptionAttribute, or else the value's name, and an empty
 * string when any step throws.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace EtiqPro.Common.Business
{
    public static class EnumHelper
    {
        public static String GetDescription(Enum en)
        {
            try
            {
                // An undefined value such as 5 prints as "5", matches no member and so is returned
                // as "5"; a null argument throws here and gives the empty string.
                var memInfo = en.GetType().GetMember(en.ToString());

                if (memInfo != null && memInfo.Length > 0)
                {
                    var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attrs != null && attrs.Length > 0)
                    {
                        return ((DescriptionAttribute)attrs[0]).Description;
                    }
                }

                return en.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }        
    }
}
