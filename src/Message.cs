/*
 * Builds the final text of a log message from a MessageCode's template and arguments.
 * mapFormatString rewrites the template's printf-style specifiers into numbered String.Format
 * placeholders, the result is formatted with the arguments, and the numeric code is kept alongside
 * the text.
 */
using System;
using System.Linq;
using System.Text;

namespace SAP.Data.OData.Offline.Store
{
    internal class Message
    {
        private int code;
        private String msg;

        private String mapFormatString(String formatStr) 
        {
            StringBuilder strb = new StringBuilder(formatStr.Length + 20);
            // Numbers the placeholders in the order their specifiers appear, so the nth specifier
            // takes the nth argument.
            int index = 0;
            char ch;
            for (int i = 0; i < formatStr.Length; i++)
            {
                ch = formatStr[i];
                if (ch == '%')
                {
                    i++;
                    // A trailing '%' or "%l" is dropped, because the loop ends before anything is
                    // appended for it.
                    if (i >= formatStr.Length)
                        break; // end of string...
                    ch = formatStr[i];
                    // %s, %d, %u, %ld and %lu each become the next placeholder, e.g. "File %s has
                    // %lu bytes" becomes "File {0} has {1} bytes".
                    if (ch == 's' || ch == 'd' || ch == 'u')
                    {
                        // found a format specification
                        strb.Append('{');
                        strb.Append(index++);
                        strb.Append('}');
                    }
                    else if (ch == 'l')
                    {
                        i++;
                        if (i >= formatStr.Length)
                            break; // end of string...
                        ch = formatStr[i];
                        if (ch == 'd' || ch == 'u')
                        {
                            // found a format specification
                            strb.Append('{');
                            strb.Append(index++);
                            strb.Append('}');
                        }
                        else
                        {
                            // not recognized so just copy the characters
                            strb.Append('%');
                            strb.Append('l');
                            strb.Append(ch);
                        }
                    }
                    else
                    {
                        // not recognized so just copy the characters
                        strb.Append('%');
                        // Any other sequence is copied as it stands, so "100%%" stays "100%%" and
                        // "%x" stays "%x".
                        strb.Append(ch);
                    }
                }
                else if (ch == '\\')
                {
                    // copy the escape character and next character...
                    strb.Append(ch);
                    // The backslash and the character after it are copied together, so in "\%s"
                    // the '%' is not read as a specifier.
                    i++;
                    if (i >= formatStr.Length)
                        break; // end of string...
                    strb.Append(formatStr[i]);
                }
                else
                {
                    // just copy it...
                    strb.Append(ch);
                }
            }
            return strb.ToString();
        }

        public Message(MessageCode code, params Object[] args)
        {
            this.code = code.Code;
            // Braces already in the template are not escaped, and fewer arguments than
            // placeholders are not checked, so String.Format throws a FormatException in either
            // case.
            this.msg = String.Format(mapFormatString(code.Message), args);
        }

        public String Msg
        {
            get
            {
                return this.msg;
            }
        }

        public int MsgCode
        {
            get
            {
                return this.code;
            }
        }
    }
}
