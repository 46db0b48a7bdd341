/*
 * Holds a parse error and parenthesis start and end positions, which stay -1 until set.
 */
namespace BelneVio
{
    public class parenthesesInfo
    {
        public formulaParseError Error;

        public int ParenthesesPosStart = -1;

        public int ParenthesesPosEnd = -1;
    }
}
