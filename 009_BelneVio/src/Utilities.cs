/*
 * Static helpers that turn sliding-date choices into concrete dates, reduce formula text to values
 * through CalcEngine, pull field IDs out of formula signatures, rebuild an AdvanceSearchPhrase
 * from JSON, and pick culture-specific text. The formula path starts at ReplaceValuesGroups. It
 * keeps taking the innermost parenthesis pair (FindParentheses, FindFunction) and hands it to
 * EvaluateAndReplaceParentheses or EvaluateAndReplaceFunctions until no '(' is left. Text between
 * ├ and ┤ is a comma list of values; the replace…ContainingPCSV, getPartsAndValuesFromExpression
 * and evaluate…Values helpers expand such groups row by row, and parseExtendedIfFunction filters
 * them for the …IF functions. The JSON reader maps stored integers to DateSlidingValues through
 * GetSlidingDateEnumValue, and GetSlidingDate resolves those against DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Configuration;
using System.Web;
using BelneVio.WSCommon10;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelneVio
{
    /// <summary>
    /// Every member is static and no instance state exists, so callers use it through the type
    /// name; the only shared state is the field that the authentication property overwrites.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Overwritten by appAuthenticationMode on every read; no other member of this class reads
        /// it.
        /// </summary>
        static AuthenticationMode _appAuthenticationMode;

        /// <summary>
        /// A fixed Guid returned as a fresh value on each read; comparisons against it work by
        /// value.
        /// </summary>
        public static Guid AlertsServiceKey { get { return new Guid("793ce73c-4f70-4368-b6dd-a17d59431f34"); } }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// SysTables member, so the text must match a member name exactly (a numeric string is also
        /// accepted by Enum.Parse).
        /// </summary>
        public static SysTables SysTableFromName(string SystemTableName)
        {
            return (SysTables)Enum.Parse(typeof(SysTables), SystemTableName);
        }
        /// <summary>
        /// Uses the same parsing rules as SysTableFromName, then defers to the enum overload.
        /// </summary>
        public static bool IsCommonSystemTable(string SystemTableName)
        {
            SysTables tbl = (SysTables)Enum.Parse(typeof(SysTables), SystemTableName);
            return IsCommonSystemTable(tbl);
        }
        /// <summary>
        /// Returns true only for the ten tables listed; any member not listed falls to false.
        /// </summary>
        public static bool IsCommonSystemTable(SysTables SystemTable)
        {
            switch (SystemTable)
            {
                case SysTables.ContractTypes:
                case SysTables.Currencies:
                case SysTables.CurrencyRates:
                case SysTables.EventTypes:
                case SysTables.MsgTypes:
                case SysTables.Statuses:
                case SysTables.Roles:
                case SysTables.Fields:
                case SysTables.Applications:
                case SysTables.SavedSearches:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Resolves a sliding choice against DateTime.Now in local time. Only the week cases use
        /// the culture, through GetFirstDayOfWeek and GetLastDayOfWeek, so the same call can give
        /// different week boundaries for different cultures; month, quarter and year cases ignore
        /// it.
        /// </summary>
        public static DateTime GetSlidingDate(DateSlidingValues slidingDate, System.Globalization.CultureInfo culture)
        {
            switch (slidingDate)
            {
                case DateSlidingValues.SpecificDate: return DateTime.Now.Date;
                case DateSlidingValues.Yesterday: return DateTime.Now.Yesterday();
                case DateSlidingValues.BeginningOfPreviousWeek: return DateTime.Now.GetFirstDayOfWeek(culture).AddWeeks(-1);
                // Shifting the month first and then taking that month's first day keeps month
                // lengths out of the sum: for a current month of March, AddMonths(-1) lands in
                // February and GetFirstDayOfMonth takes February's first day.
                case DateSlidingValues.BeginningOfPreviousMonth: return DateTime.Now.AddMonths(-1).GetFirstDayOfMonth();
                // A quarter step is three months back, then the start of whichever quarter that
                // month falls in; in May the shift reaches February, so the result is the first
                // day of the January to March quarter.
                case DateSlidingValues.BeginningOfPreviousQuarter: return DateTime.Now.AddMonths(-3).GetFirstDayOfQuarter();
                // Year cases are built straight from the year number, so they land at midnight on
                // January 1 with no month or day arithmetic.
                case DateSlidingValues.BeginningOfPreviousYear: return new DateTime(DateTime.Now.Year - 1, 1, 1);
                case DateSlidingValues.Today: return DateTime.Now.Date;
                case DateSlidingValues.BeginningOfCurrentWeek: return DateTime.Now.GetFirstDayOfWeek(culture);
                case DateSlidingValues.BeginningOfCurrentMonth: return DateTime.Now.GetFirstDayOfMonth();
                case DateSlidingValues.BeginningOfCurrentQuarter: return DateTime.Now.GetFirstDayOfQuarter();
                case DateSlidingValues.BeginningOfCurrentYear: return new DateTime(DateTime.Now.Year, 1, 1);
                case DateSlidingValues.Tomorrow: return DateTime.Now.Date.AddDays(1);
                // Next and previous week shift this week's culture-based boundary by one week in
                // either direction.
                case DateSlidingValues.BeginningOfNextWeek: return DateTime.Now.GetFirstDayOfWeek(culture).AddWeeks(1);
                case DateSlidingValues.BeginningOfNextMonth: return DateTime.Now.AddMonths(1).GetFirstDayOfMonth();
                case DateSlidingValues.BeginningOfNextQuarter: return DateTime.Now.AddMonths(3).GetFirstDayOfQuarter();
                case DateSlidingValues.BeginningOfNextYear: return new DateTime(DateTime.Now.Year + 1, 1, 1);
                case DateSlidingValues.EndOfPreviousWeek: return DateTime.Now.GetLastDayOfWeek(culture).AddWeeks(-1);
                case DateSlidingValues.EndOfPreviousMonth: return DateTime.Now.AddMonths(-1).GetLastDayOfMonth();
                case DateSlidingValues.EndOfPreviousQuarter: return DateTime.Now.AddMonths(-3).GetLastDayOfQuarter();
                // The day before January 1 of the current year is the last day of the previous
                // year.
                case DateSlidingValues.EndOfPreviousYear: return new DateTime(DateTime.Now.Year, 1, 1).AddDays(-1);
                case DateSlidingValues.EndOfCurrentWeek: return DateTime.Now.GetLastDayOfWeek(culture);
                case DateSlidingValues.EndOfCurrentMonth: return DateTime.Now.GetLastDayOfMonth();
                case DateSlidingValues.EndOfCurrentQuarter: return DateTime.Now.GetLastDayOfQuarter();
                // January 1 of next year minus one day is the last day of this year; EndOfNextYear
                // below uses the same step two years ahead.
                case DateSlidingValues.EndOfCurrentYear: return new DateTime(DateTime.Now.Year + 1, 1, 1).AddDays(-1);
                case DateSlidingValues.EndOfNextWeek: return DateTime.Now.GetLastDayOfWeek(culture).AddWeeks(1);
                case DateSlidingValues.EndOfNextMonth: return DateTime.Now.AddMonths(1).GetLastDayOfMonth();
                case DateSlidingValues.EndOfNextQuarter: return DateTime.Now.AddMonths(3).GetLastDayOfQuarter();
                case DateSlidingValues.EndOfNextYear: return new DateTime(DateTime.Now.Year + 2, 1, 1).AddDays(-1);
            }
            // Reached by SpecificDate's neighbours HasValue and HasNoValue and by any other value
            // without a case above, so they all resolve to today's date.
            return DateTime.Now.Date;

        }

        /// <summary>
        /// Formats the resolved date as seven comma-separated numbers with a zero-based month and
        /// zero time parts, the argument order of the JavaScript Date(year, month, day, hours,
        /// minutes, seconds, ms) constructor; a date in December gives 11 as its second number.
        /// </summary>
        public static string GetSlidingDateParts(DateSlidingValues slidingDate, System.Globalization.CultureInfo culture)
        {
            DateTime objValue = Utilities.GetSlidingDate(slidingDate, culture);
            return objValue.Year.ToString() + "," + (objValue.Month - 1).ToString() + "," + objValue.Day.ToString() + ",0,0,0,0";
        }

        /// <summary>
        /// Rewrites the argument text of a SUMIF-style call into a call of its base function over
        /// only the rows meeting the quoted criterion, returned through formulaSection. The first
        /// ├…┤ group holds the tested values; a second group, if present, supplies the value kept
        /// for each matching row. Example: ├3,8┤,"&gt;5" tests 3&gt;5 and 8&gt;5, keeps 8 and
        /// yields SUM(8); with no match the text becomes 0. Callers only reach it when a ├ group
        /// exists, since valueGroups[0] is read without a check.
        /// </summary>
        private static formulaParseError parseExtendedIfFunction(string functionName, ref string formulaSection)
        {

            // Removes the first "if" found case-insensitively, so SUMIF becomes SUM and AVERAGEIF
            // becomes AVERAGE; the index from the lowered copy fits the original because these
            // ASCII names keep their length when lowered.
            string baseFunctionName = functionName.Remove(functionName.ToLower().IndexOf("if"), 2);
            string origFormulaSection = null;
            formulaSection = " " + formulaSection + " ";
            // Counts groups by their opening markers; every ├ needs a ┤ because the two are paired
            // by position below.
            int countValues = formulaSection.Count(c => c == '├');
            string returnValues = "";

            // Taken after padding so positions found in formulaSection also fit this copy; the
            // loop masks groups here while it keeps searching the unmasked formulaSection.
            origFormulaSection = formulaSection;
            List<string[]> valueGroups = new List<string[]>(countValues);
            List<int[]> groupPosIndexes = new List<int[]>(countValues);
            for (int j = 0; j < countValues; j++)
            {
                int[] groupPosIndex = new int[2];
                // The jth ├ is paired with the jth ┤, which gives the right pairs only when groups
                // are not nested; the stored indexes are the first and last characters inside the
                // markers.
                groupPosIndex[0] = (Regex.Matches(formulaSection, "[" + '├' + "]")[j].Index + 1);
                groupPosIndex[1] = (Regex.Matches(formulaSection, "[" + '┤' + "]")[j].Index - 1);
                valueGroups.Add(formulaSection.Substring(groupPosIndex[0], (groupPosIndex[1] - groupPosIndex[0]) + 1).Split(new char[] { ',' }));
                groupPosIndexes.Add(groupPosIndex);
                // Overwrites the group and both markers with '*' of equal length (inner length
                // plus two), so later positions stay valid and the commas inside the group no
                // longer split the argument list below; ├3,8┤ becomes *****.
                origFormulaSection = origFormulaSection.Substring(0, groupPosIndex[0] - 1) + new string('*', groupPosIndex[1] - groupPosIndex[0] + 3) + origFormulaSection.Substring(groupPosIndex[1] + 2);
            }

            // After masking, parts[0] is the tested group, parts[1] the criterion and an optional
            // parts[2] a constant to keep; the quotes are stripped so that ">5" can be appended
            // straight after each value.
            string[] parts = origFormulaSection.Split(new char[] { ',' });
            string comparator = parts[1].Replace("\"", "");
            bool hasMatch = false;
            // Walks the rows of the first group; a second group is read at the same row index, so
            // it must have at least as many values as the first.
            for (int k = 0; k < valueGroups[0].Count(); k++)
            {
                string replaceValue = null;
                // With one group and no third argument the tested value itself is kept, so
                // SUMIF(├3,8┤,">5") ends as SUM(8); with a third argument such as 10, each match
                // keeps 10 instead.
                if (valueGroups.Count == 1)
                {
                    if (parts.Count() == 3)
                    {
                        replaceValue = parts[2].Trim();
                    }
                    else
                    {
                        replaceValue = valueGroups[0][k];
                    }
                }
                else
                {
                    replaceValue = valueGroups[1][k];
                }
                bool IfMatchFound = false;
                // A new CalcEngine is built for each row, so nothing carries over from an earlier
                // row's evaluation.
                CalcEngine.CalcEngine calcEngine = new CalcEngine.CalcEngine();
                // Builds IF (value criterion,1,0) for each row, for example IF (8>5,1,0), and
                // counts only the text "1" coming back from CalcEngine as a match.
                string res = (string)calcEngine.Parse("IF (" + valueGroups[0][k] + comparator + ",1,0)");
                if (res == "1")
                {
                    IfMatchFound = true;
                }

                if (IfMatchFound)
                {
                    // Matched values are joined with commas, the separator added only once
                    // something has already been collected.
                    returnValues = returnValues + (string.IsNullOrWhiteSpace(returnValues) ? "" : ",") + replaceValue.Trim();
                    hasMatch = true;
                }

            }
            // With no match the whole call collapses to 0 instead of an empty base call such as
            // SUM().
            if (hasMatch)
            {
                returnValues = baseFunctionName + "(" + returnValues + ")";
            }
            else
            {
                returnValues = "0";
            }

            formulaSection = returnValues;
            // No path in this method reports an error; it returns NoError whatever the criterion
            // produced.
            return formulaParseError.NoError;
        }
        /// <summary>
        /// Walks backwards from the end of the text before a '(' and collects the run of letters
        /// directly in front of it as the function name, setting indxStartOfFunction to where that
        /// run begins. For "3+SUM" the result is SUM starting at index 2; for "3+" or "" the name
        /// stays empty and the index -1, which marks a plain grouping parenthesis. Digits, spaces
        /// and symbols end the run, so a space between name and '(' gives no name.
        /// </summary>
        private static void extractFunctionInfo(string prevText, ref string functionName, ref int indxStartOfFunction)
        {
            functionName = "";
            indxStartOfFunction = -1;
            if (!string.IsNullOrWhiteSpace(prevText))
            {

                for (int j = prevText.Length - 1; j >= 0; j--)
                {
                    string tmpStr = prevText.Substring(j, 1);
                    // The ^ anchor on a one-character string makes this a test of whether that
                    // single character is an ASCII letter.
                    if (!(Regex.IsMatch(tmpStr, @"^[a-zA-Z]")))
                    {
                        break;
                    }
                    else
                    {
                        functionName = tmpStr + functionName;
                        indxStartOfFunction = j;

                    }
                }

            }
        }

        /// <summary>
        /// Appends FieldValue to a comma-separated accumulation held in originalValue. For the
        /// numeric and calculated numeric field types an empty value counts as "0", so such a field
        /// still takes a slot in the list; for any other type an empty value returns originalValue
        /// unchanged. No ", " separator is inserted when the accumulation is empty or exactly "0".
        /// Example: ("5", "", Integer) gives "5, 0", while ("5", "") with any other type gives "5".
        /// </summary>
        public static string getCSValue(string originalValue, string FieldValue, FieldTypes FieldType)
        {
            string updatedFieldValue = FieldValue;

            if (FieldType == FieldTypes.Autonumber || FieldType == FieldTypes.Currency || FieldType == FieldTypes.Integer || FieldType == FieldTypes.Real || FieldType == FieldTypes.CalculatedRealNumber || FieldType == FieldTypes.CalculatedCurrency)
            {
                if (string.IsNullOrEmpty(FieldValue))
                {
                    updatedFieldValue = "0";
                }
            }
            
            return !string.IsNullOrEmpty(updatedFieldValue) ? originalValue + (originalValue == "" || originalValue == "0" ? "" : ", ") + updatedFieldValue : originalValue;
                

        }

        /// <summary>
        /// Reduces a formula in place, one innermost parenthesis pair per pass, until no '('
        /// remains. Each pass has to remove the pair it found from parsedFormula through one of the
        /// Evaluate… helpers, because the loop condition looks again at the first '(' of the
        /// updated text. When a function step reports an error the loop stops and parsedFormula
        /// keeps the partly reduced text; the returned status is NoError in either case.
        /// </summary>
        public static formulaParseError ReplaceValuesGroups(ref string parsedFormula)
        {
            int indxStartOfFunction = -1;
            string textInParentheses = "";
            string fullFunction = "";

            // The first '(' is re-read from the updated formula on every pass instead of stepping
            // forward, since each pass rewrites the text in front of and around the previous
            // position.
            for (int indxOpenPrtn = parsedFormula.IndexOf('('); indxOpenPrtn > -1; indxOpenPrtn = parsedFormula.IndexOf('('))
            {
                parenthesesInfo parenthesesInfo = FindParentheses(ref parsedFormula);
                // indxStartOfFunction is passed by value, so it stays -1 here and the name's start
                // is only used inside FindFunction; fullFunction keeps its previous value when no
                // name is found, which the parenthesis branch does not read.
                string functionName = FindFunction(ref parsedFormula, parenthesesInfo.ParenthesesPosStart, parenthesesInfo.ParenthesesPosEnd, indxStartOfFunction, ref textInParentheses, ref fullFunction);      

                formulaParseError methodError;
                // An empty name means a plain grouping parenthesis, such as the (1+2) in 3*(1+2).
                if (functionName == "")
                {
                    EvaluateAndReplaceParentheses(ref parsedFormula, textInParentheses);
                    continue;
                }
                else
                {
                    methodError = EvaluateAndReplaceFunctions(ref parsedFormula, textInParentheses, functionName, fullFunction);
                    if (methodError != formulaParseError.NoError)
                    {
                        break;
                    }
                }
            }

            return formulaParseError.NoError;
        }

        /// <summary>
        /// Scans '(' from the left and stops at the first one whose next ')' comes before its next
        /// '(' (or that has no '(' after it), which is a pair with nothing nested inside. The end
        /// index is the first ')' of the whole formula, which for balanced text closes that same
        /// pair. In SUM(1,(2+3)) the '(' at 3 has another '(' before its ')', so the '(' at 6 is
        /// chosen with the ')' at 10. With no '(' at all the returned info keeps its defaults.
        /// </summary>
        public static parenthesesInfo FindParentheses(ref string parsedFormula)
        {
            parenthesesInfo pi = new parenthesesInfo();

            for (int indxOpenPrtn = parsedFormula.IndexOf('('); indxOpenPrtn > -1; indxOpenPrtn = parsedFormula.IndexOf('(', indxOpenPrtn + 1))
            {
                int indxNestedOpenPrtn = parsedFormula.Substring(indxOpenPrtn + 1).IndexOf('(');
                if (parsedFormula.Substring(indxOpenPrtn + 1).IndexOf(')') < indxNestedOpenPrtn || indxNestedOpenPrtn == -1)
                {
                    int closePrtnIndx = parsedFormula.IndexOf(')');
                    pi.ParenthesesPosStart = indxOpenPrtn;
                    pi.ParenthesesPosEnd = closePrtnIndx;
                    break;
                }
            }
            return pi;
        }

        /// <summary>
        /// Returns the name written directly before the '(' at openPrthIndx. Through the ref
        /// parameters it also gives the inner text, trimmed and then padded with one space on each
        /// side, and, only when a name exists, the call text as name, '(', trimmed inner text and
        /// ')'. For 2+SUM(1,2) with that pair found, textInParentheses is " 1,2 " and fullFunction
        /// is SUM(1,2).
        /// </summary>
        public static string FindFunction(ref string parsedFormula, int openPrthIndx, int nextClosePrthIndx, int indxStartOfFunction, ref string textInParentheses, ref string fullFunction)
        {
            string functionName = "";
            string prevText = null;

            textInParentheses = " " + parsedFormula.Substring(openPrthIndx + 1, (nextClosePrthIndx - openPrthIndx - 1)).Trim() + " ";
            prevText = parsedFormula.Substring(0, openPrthIndx);
            extractFunctionInfo(prevText, ref functionName, ref indxStartOfFunction);
            if (!string.IsNullOrWhiteSpace(functionName))
            {
                // This exact string is what EvaluateAndReplaceFunctions later searches for in the
                // formula and replaces with the result.
                fullFunction = prevText.Substring(indxStartOfFunction, openPrthIndx - indxStartOfFunction) + "(" + parsedFormula.Substring(openPrthIndx + 1, (nextClosePrthIndx - openPrthIndx - 1)).Trim() + ")";
            }

            return functionName;
        }

        /// <summary>
        /// Evaluates a nameless parenthesis with CalcEngine and puts the result in place of its
        /// text. String.Replace changes every occurrence of the same parenthesised text at once, so
        /// (1+2)*(1+2) becomes 3*3 in a single pass. When a ├ group is inside, the group is first
        /// expanded into a comma list of rows; if that expansion returns an error code, nothing is
        /// replaced.
        /// </summary>
        public static void EvaluateAndReplaceParentheses(ref string parsedFormula, string textInParentheses)
        {           
            if (textInParentheses.IndexOf('├') > -1)
            {
                formulaParseError ret = replaceExpressionContainingPCSV(ref textInParentheses);
                if (ret == formulaParseError.NoError)
                {
                    string formulaToReplace = "(" + textInParentheses.Trim() + ")";
                    CalcEngine.CalcEngine calcEngine = new CalcEngine.CalcEngine();
                    string res = (string)calcEngine.Parse(formulaToReplace);
                    parsedFormula = parsedFormula.Replace(formulaToReplace, res);
                }
            }
            else
            {
                string formulaToReplace = "(" + textInParentheses.Trim() + ")";
                CalcEngine.CalcEngine calcEngine = new CalcEngine.CalcEngine();
                string res = (string)calcEngine.Parse(formulaToReplace);
                parsedFormula = parsedFormula.Replace(formulaToReplace, res);
            }
        }
        /// <summary>
        /// Evaluates a named innermost call and puts the result in place of its fullFunction text.
        /// With a ├ group inside, the name chooses the path: SUM, AVERAGE, COUNT, MAX, MIN, STDEV
        /// and VAR take the group's rows as their argument list; AND, OR and IF run once per row
        /// and leave a new ├…┤ group; the …IF forms are rewritten by parseExtendedIfFunction into a
        /// base call a later pass evaluates. Any other name with a group leaves the formula as it
        /// was and returns NoError.
        /// </summary>
        public static formulaParseError EvaluateAndReplaceFunctions(ref string parsedFormula, string textInParentheses, string functionName, string fullFunction)
        {
            formulaParseError ret = formulaParseError.NoError;
            // Names are compared on lowered copies, so sum and SUM take the same path through
            // these lists.
            string[] functionsWithRepeatingIfMultipleValues = new string[] { "SUM", "AVERAGE", "COUNT", "MAX", "MIN", "STDEV", "VAR" };
            string[] functionsWithSingleRepeatingValues = new string[] { "SUMIF", "AVERAGEIF", "COUNTIF", "MAXIF", "MINIF", "STDEVIF", "VARIF" };
            string[] functionsWithRepeatingIfSingleValue = new string[] { "AND", "OR", "IF" };

            CalcEngine.CalcEngine calcEngine = null;

            if (textInParentheses.IndexOf('├') > -1)
            {
                if (!string.IsNullOrWhiteSpace(functionName))
                {
                    if (functionsWithRepeatingIfMultipleValues.Any(f => f.ToLower() == functionName.ToLower()))
                    {
                        // Expands e.g. ├1,2┤+1 into the rows 1+1 and 2+1 (with padding spaces), so
                        // the aggregate receives each row as its own argument and CalcEngine
                        // evaluates the rows inside that call; with two or more groups the rows
                        // arrive already evaluated.
                        formulaParseError ret1 = replaceExpressionContainingPCSV(ref textInParentheses);
                        if (ret1 == formulaParseError.NoError)
                        {
                            string formulaToReplace = functionName + "(" + textInParentheses.Trim() + ")";
                            calcEngine = new CalcEngine.CalcEngine();
                            string res = (string)calcEngine.Parse(formulaToReplace);
                            // The replacement searches for fullFunction, which still holds the
                            // original group text, not for the expanded formulaToReplace.
                            parsedFormula = parsedFormula.Replace(fullFunction, res);
                        }
                        else
                        {
                            ret = ret1;
                            // The formula is left as it was, and the error code is logged and
                            // returned to ReplaceValuesGroups, which then stops its loop.
                            Diagnostics.Logger.WriteExceptionCritical("Utilities - EvaluateAndReplaceFunctions()"
                                                                      , null
                                                                      , "The replaceFunctionContainingPCSV() function returned {0}, therefore the current formula is not replaced."
                                                                      , new object[]{ret1});
                        }

                    }
                    else if (functionsWithRepeatingIfSingleValue.Any(f => f.ToLower() == functionName.ToLower()))
                    {
                        // The row results come back wrapped as ├r1,r2┤: IF(├1,0┤,5,6) is replaced
                        // by a group holding the results of IF(1,5,6) and IF(0,5,6), which an
                        // enclosing call then sees as a value group again.
                        formulaParseError ret2 = replaceFunctionContainingPCSV(ref textInParentheses, functionName);
                        if (ret2 == formulaParseError.NoError)
                        {
                            parsedFormula = parsedFormula.Replace(fullFunction, textInParentheses.Trim());
                        }
                        else
                        {
                            ret = ret2;
                            Diagnostics.Logger.WriteExceptionCritical("Utilities - EvaluateAndReplaceFunctions()"
                                                                      , null
                                                                      , "The replaceFunctionContainingPCSV() function returned {0}, therefore the current formula is not replaced."
                                                                      , new object[] { ret2 });
                        }

                    }
                    else if (functionsWithSingleRepeatingValues.Any(f => f.ToLower() == functionName.ToLower()))
                    {
                        // The call becomes its base function over the matching values only.
                        ret = parseExtendedIfFunction(functionName, ref textInParentheses);
                        // The rewritten text, e.g. SUM(8), still has parentheses, so a later pass
                        // evaluates it through the branch for calls without groups; a result of 0
                        // simply stays in the formula.
                        parsedFormula = parsedFormula.Replace(fullFunction, textInParentheses);
                    }
                }
            }
            else
            {
                // Without groups, empty aggregate calls are turned into 0 before evaluation. Each
                // pattern needs ')' right after '(', so only an empty call such as SUM() matches
                // and becomes 0, while a call with arguments is left for CalcEngine; matching
                // ignores case.
                string formulaToReplace = functionName + "(" + textInParentheses.Trim() + ")";
                formulaToReplace = Regex.Replace(formulaToReplace, @"SUM\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"AVERAGE\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"COUNT\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"MAX\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"MIN\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"STDEV\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"VAR\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"SUMIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"AVERAGEIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"COUNTIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"MAXIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"MINIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"STDEVIF\(\)", "0", RegexOptions.IgnoreCase);
                formulaToReplace = Regex.Replace(formulaToReplace, @"VARIF\(\)", "0", RegexOptions.IgnoreCase);
                calcEngine = new CalcEngine.CalcEngine();
                string res = (string)calcEngine.Parse(formulaToReplace);
                parsedFormula = parsedFormula.Replace(fullFunction, res);
            }

            return ret;
        }
        /// <summary>
        /// Expands the value groups in formulaSection into a comma list with one entry per row,
        /// returned through formulaSection. With one group, the text before and after it is copied
        /// around each value without evaluation: " ├1,2┤*2 " becomes rows 1*2 and 2*2 (with padding
        /// spaces) joined by a comma. With several groups the rows are merged by
        /// getPartsAndValuesFromExpression and each row is evaluated, so ├1,2┤+├3,4┤ becomes the
        /// results of 1+3 and 2+4. On a merge error formulaSection is left padded but otherwise
        /// unchanged.
        /// </summary>
        private static formulaParseError replaceExpressionContainingPCSV(ref string formulaSection)
        {
            formulaSection = " " + formulaSection + " ";
            int countValuesGroup = formulaSection.Count(c => c == '├');
            string replacedSectiondWithValues = "";
            if (countValuesGroup == 1)
            {
                int groupIndxStart = formulaSection.IndexOf('├') + 1;
                int groupIndxEnd = formulaSection.IndexOf('┤') - 1;
                string partBeforeValuesGroup = groupIndxStart == 1 ? "" : formulaSection.Substring(0, groupIndxStart - 1);
                // The after part starts two characters past the last value, just beyond ┤, and
                // runs to the end of the text.
                string partAfterValuesGroup = groupIndxEnd == formulaSection.Length - 2 ? "" : formulaSection.Substring((groupIndxEnd + 2), formulaSection.Length - (groupIndxEnd) - 2);
                formulaSection = formulaSection.Substring(groupIndxStart, (groupIndxEnd - groupIndxStart) + 1);
                string[] sectionValues = formulaSection.Split(new char[] { ',' });
                for (int j = 0; j < sectionValues.Count(); j++)
                {
                    
                    // Rows are joined with commas, with none after the last row.
                    replacedSectiondWithValues = replacedSectiondWithValues + partBeforeValuesGroup + sectionValues[j] + partAfterValuesGroup + (j == sectionValues.Count() - 1 ? "" : ",");
                }
            }
            else
            {
                List<string[]> valueGroups = new List<string[]>(countValuesGroup);
                List<int[]> groupPosIndexes = new List<int[]>(countValuesGroup);
                for (int j = 0; j < countValuesGroup; j++)
                {
                    int[] groupPosIndex = new int[2];
                    // As in parseExtendedIfFunction, the jth ├ pairs with the jth ┤, and the
                    // stored indexes are the first and last characters inside the markers.
                    groupPosIndex[0] = (Regex.Matches(formulaSection, "[" + '├' + "]")[j].Index + 1);
                    groupPosIndex[1] = (Regex.Matches(formulaSection, "[" + '┤' + "]")[j].Index - 1);
                    valueGroups.Add(formulaSection.Substring(groupPosIndex[0], (groupPosIndex[1] - groupPosIndex[0]) + 1).Split(new char[] { ',' }));
                    groupPosIndexes.Add(groupPosIndex);
                }
                // Merges all groups into one list of row expressions in valueGroups[0]; an unequal
                // value count or a missing operator between two groups ends the method here with
                // that error code.
                formulaParseError methodStatus = getPartsAndValuesFromExpression(ref formulaSection, countValuesGroup, ref valueGroups, groupPosIndexes);
                if (methodStatus != formulaParseError.NoError)
                {
                    return methodStatus;
                }
                else
                {
                    replacedSectiondWithValues = evaluateExpressionValues(valueGroups);
                }
            }
            formulaSection = replacedSectiondWithValues;
            return formulaParseError.NoError;
        }
        /// <summary>
        /// Applies functionName to each row of the value groups and returns the results as a new
        /// group ├r1,r2,…┤ through formulaSection. With one group, each row is the surrounding text
        /// with that row's value in place; with several, rows are merged by
        /// getPartsAndValuesFromExpression first. For IF, " ├1,0┤,5,6 " gives rows 1,5,6 and 0,5,6,
        /// each evaluated as IF(row).
        /// </summary>
        private static formulaParseError replaceFunctionContainingPCSV(ref string formulaSection, string functionName)
        {
            formulaSection = " " + formulaSection + " ";
            int countValuesGroup = formulaSection.Count(c => c == '├');
            string replacedSectiondWithValues = "";
            List<string[]> valueGroups;
            if (countValuesGroup == 1)
            {
                int groupIndxStart = formulaSection.IndexOf('├') + 1;
                int groupIndxEnd = formulaSection.IndexOf('┤') - 1;
                string partBeforeValuesGroup = groupIndxStart == 1 ? "" : formulaSection.Substring(0, groupIndxStart - 1);
                string partAfterValuesGroup = groupIndxEnd == formulaSection.Length - 2 ? "" : formulaSection.Substring((groupIndxEnd + 2), formulaSection.Length - (groupIndxEnd) - 2);
                formulaSection = formulaSection.Substring(groupIndxStart, (groupIndxEnd - groupIndxStart) + 1);
                string[] sectionValues = formulaSection.Split(new char[] { ',' });
                for (int j = 0; j < sectionValues.Count(); j++)
                {
                    sectionValues[j] = partBeforeValuesGroup + sectionValues[j] + partAfterValuesGroup;
                }
                // The single group is stored as a one-entry list, so both branches hand
                // evaluateFunctionValues the same shape.
                valueGroups = new List<string[]>();
                valueGroups.Add(sectionValues);
            }
            else
            {
                valueGroups = new List<string[]>(countValuesGroup);
                List<int[]> groupPosIndexes = new List<int[]>(countValuesGroup);

                for (int j = 0; j < countValuesGroup; j++)
                {
                    int[] groupPosIndex = new int[2];
                    groupPosIndex[0] = (Regex.Matches(formulaSection, "[" + '├' + "]")[j].Index + 1);
                    groupPosIndex[1] = (Regex.Matches(formulaSection, "[" + '┤' + "]")[j].Index - 1);
                    valueGroups.Add(formulaSection.Substring(groupPosIndex[0], (groupPosIndex[1] - groupPosIndex[0]) + 1).Split(new char[] { ',' }));
                    groupPosIndexes.Add(groupPosIndex);
                }
                formulaParseError methodStatus = getPartsAndValuesFromExpression(ref formulaSection, countValuesGroup, ref valueGroups, groupPosIndexes);
                if (methodStatus != formulaParseError.NoError)
                {
                    return methodStatus;
                }
            }
            replacedSectiondWithValues = evaluateFunctionValues(valueGroups, functionName);
            // Wrapping the results in ├ and ┤ keeps them a value group for the pass that evaluates
            // the enclosing call.
            formulaSection = '├' + replacedSectiondWithValues + '┤';
            return formulaParseError.NoError;
        }
        /// <summary>
        /// Merges several value groups into one list of row expressions, in place in valueGroups.
        /// The value counts are checked by comparing the total with the group count times the first
        /// group's length. For each neighbouring pair, the text between them is the operator, and
        /// row t of the later group becomes row t of the earlier group plus operator plus its own
        /// value; the earlier group is then removed. Finally the text before the first group and
        /// after the last is put around each row. ├1,2┤+├3,4┤ leaves one group with rows 1+3 and
        /// 2+4.
        /// </summary>
        private static formulaParseError getPartsAndValuesFromExpression(ref string formulaSection, int countValuesGroup, ref List<string[]> valueGroups, List<int[]> groupPosIndexes)
        {
            if (countValuesGroup * valueGroups[0].Count() != valueGroups.Sum(x => x.Count()))
            {
                return formulaParseError.MultipleValueFieldsWithdifferentCount;
            }
            // Computed once from the original positions; formulaSection itself is never changed
            // here, so later removals from groupPosIndexes do not shift these strings.
            string partBeforeValuesGroup = groupPosIndexes[0][0] == 1 ? "" : formulaSection.Substring(0, (groupPosIndexes[0][0] - 1));
            string partAfterValuesGroup = groupPosIndexes[countValuesGroup - 1][1] == formulaSection.Length - 2 ? "" : formulaSection.Substring((groupPosIndexes[countValuesGroup - 1][1] + 2), formulaSection.Length - groupPosIndexes[countValuesGroup - 1][1] - 2);
            for (int g = 0; g <= countValuesGroup - 1; g++)
            {
                // Start of the text after group g's ┤: its last value index plus the marker's
                // length plus one.
                int openPrtnIndx = groupPosIndexes[g][1] + '├'.ToString().Length + 1;
                int closePrtnIndx = -1;
                if (g == countValuesGroup - 1)
                {
                    closePrtnIndx = formulaSection.Length - 1;
                }
                else
                {
                    // Ends one character before the next group's ├; for the last group the span
                    // runs to the end of the text.
                    closePrtnIndx = groupPosIndexes[g + 1][0] - '┤'.ToString().Length - 1;
                }
                // Adjacent groups such as ├1┤├2┤ give an end before the start, and that step is
                // skipped without merging, removing or decrementing.
                if (closePrtnIndx >= openPrtnIndx)
                {
                    string text = formulaSection.Substring(openPrtnIndx, (closePrtnIndx - openPrtnIndx) + 1).Trim();

                    // Whitespace alone between two groups returns an error, since no operator
                    // would join their rows.
                    if (string.IsNullOrEmpty(text) && g < countValuesGroup - 1)
                    {
                        return formulaParseError.MultipleValueFieldsWithNoValidOperator;
                    }
                    for (int t = 0; t < valueGroups[g].Count(); t++)
                    {
                        if (g == countValuesGroup - 1)
                        {
                            valueGroups[g][t] = partBeforeValuesGroup + valueGroups[g][t] + partAfterValuesGroup;
                        }
                        else
                        {
                            // Row t of the next group now carries the whole expression so far, so
                            // after the loop the remaining group holds complete rows.
                            valueGroups[g + 1][t] = valueGroups[g][t] + text + valueGroups[g + 1][t];
                        }
                    }
                    if (g < countValuesGroup - 1)
                    {
                        // Removing group g shifts the next group into index g; g-- together with
                        // the loop's g++ revisits that index, and the lowered count lets the
                        // last-group test still find it. For the last group nothing is removed,
                        // and the two decrements end the loop.
                        valueGroups.RemoveAt(g);
                        groupPosIndexes.RemoveAt(g);
                    }
                    g--;
                    countValuesGroup--;
                }
            }

            return formulaParseError.NoError;
        }
        /// <summary>
        /// Evaluates each merged row of the first group with one CalcEngine instance, overwrites
        /// the row with its result, and returns the results joined by commas, so rows 1+3 and 2+4
        /// come back as the two results separated by a comma.
        /// </summary>
        private static string evaluateExpressionValues(List<string[]> valueGroups)
        {
            string replacedSectiondWithValues = "";
            CalcEngine.CalcEngine calcEngine = new CalcEngine.CalcEngine();
            for (int g = 0; g < valueGroups[0].Count(); g++)
            {
                valueGroups[0][g] = (string)calcEngine.Parse(valueGroups[0][g]);
                replacedSectiondWithValues = replacedSectiondWithValues + valueGroups[0][g] + (g < valueGroups[0].Count() - 1 ? "," : "");
            }
            return replacedSectiondWithValues;
        }
        /// <summary>
        /// Works like evaluateExpressionValues but wraps each row as functionName(row) before
        /// evaluation, so row 1,5,6 is evaluated as IF(1,5,6).
        /// </summary>
        private static string evaluateFunctionValues(List<string[]> valueGroups, string functionName)
        {
            string replacedSectiondWithValues = "";
            CalcEngine.CalcEngine calcEngine = new CalcEngine.CalcEngine();
            for (int g = 0; g < valueGroups[0].Count(); g++)
            {
                string formulaToParse = functionName + "(" + valueGroups[0][g] + ")";
                valueGroups[0][g] = (string)calcEngine.Parse(formulaToParse);
                replacedSectiondWithValues = replacedSectiondWithValues + valueGroups[0][g] + (g < valueGroups[0].Count() - 1 ? "," : "");
            }
            return replacedSectiondWithValues;
        }
        /// <summary>
        /// Collects the numeric field IDs referenced in a formula. Each FormulaRegion has its own
        /// opening signature, and the regions are searched in the enum's declared order, so IDs
        /// come out grouped by region rather than in formula order. A signature such as
        /// {{{Field.42.3}}} yields 42, the part before the first dot. Every occurrence of a found
        /// signature is removed at once, so a field referenced twice with identical text is
        /// reported once.
        /// </summary>
        public static List<long> GetFieldIDsFromFormula(string parsedFormula)
        {
            List<long> groupFieldIDs = new List<long>();

            if (!string.IsNullOrEmpty(parsedFormula))
            {
                int indxStartFieldSignature;
                int indxEndFieldSignature;
                string fieldSignature;
                string singleFieldSignature;
                long fieldId;
                string startFieldSignature;
                string[] fieldSignatureParts;
                foreach (FormulaRegion formulaRegion in Enum.GetValues(typeof(FormulaRegion)))
                {
                    fieldSignature = null;
                    singleFieldSignature = null;
                    startFieldSignature = null;
                    if (formulaRegion == FormulaRegion.MainGroup && !(parsedFormula.Contains("{{{Field.")))
                    {
                        continue;
                    }
                    else if (formulaRegion == FormulaRegion.OtherGroup && !(parsedFormula.Contains("{{Group{Field.")))
                    {
                        continue;
                    }
                    else if (formulaRegion == FormulaRegion.Parent && !(parsedFormula.Contains("{Parent{Group{Field.")))
                    {
                        continue;
                    }
                    else if (formulaRegion == FormulaRegion.Children && !(parsedFormula.Contains("{Children{Group{Field.")))
                    {
                        continue;
                    }
                    else
                    {
                        if (formulaRegion == FormulaRegion.MainGroup || formulaRegion == FormulaRegion.OtherGroup)
                        {
                            if (formulaRegion == FormulaRegion.MainGroup)
                            {
                                startFieldSignature = "{{{Field.";
                            }
                            else
                            {
                                startFieldSignature = "{{Group{Field.";
                            }
                        }
                        if (formulaRegion == FormulaRegion.Parent)
                        {
                            startFieldSignature = "{Parent{Group{Field.";
                        }
                        if (formulaRegion == FormulaRegion.Children)
                        {
                            startFieldSignature = "{Children{Group{Field.";
                        }
                        // Ends because each pass removes the signature it found; the string
                        // parameter is a local reference, so the caller's formula text is not
                        // changed.
                        while (parsedFormula.Contains(startFieldSignature))
                        {
                            indxStartFieldSignature = parsedFormula.IndexOf(startFieldSignature);
                            // Points at the last brace of the first "}}}" at or after the start,
                            // so the signature spans from its opening up to that mark.
                            indxEndFieldSignature = parsedFormula.IndexOf("}}}", indxStartFieldSignature) + "}}}".Length - 1;
                            fieldSignature = parsedFormula.Substring(indxStartFieldSignature, indxEndFieldSignature - indxStartFieldSignature + 1);
                            singleFieldSignature = fieldSignature.Remove(fieldSignature.Length - "}}}".Length, "}}}".Length);
                            singleFieldSignature = singleFieldSignature.Remove(0, startFieldSignature.Length);
                            // Only the part before the first dot is the field ID; anything after
                            // it is ignored here.
                            if (singleFieldSignature.Contains('.'))
                            {
                                fieldSignatureParts = singleFieldSignature.Split(new char[] { '.' });
                                // Int64.Parse throws FormatException when this part is not a whole
                                // number.
                                fieldId = Int64.Parse(fieldSignatureParts[0]);
                            }
                            else
                            {
                                fieldId = Int64.Parse(singleFieldSignature);
                            }
                            groupFieldIDs.Add(fieldId);
                            parsedFormula = parsedFormula.Replace(fieldSignature, string.Empty);
                        }
                    }
                }
            }
            return groupFieldIDs;
        }
        /// <summary>
        /// Collects field IDs from dashboard signatures delimited by {~{ and }~}. Only a signature
        /// whose content holds "Field." yields an ID, read after "Field." up to the first dot; for
        /// {~{Field.7.2}~} the ID is 7, and the part after the dot must also be a whole number
        /// because it is parsed too. Every occurrence of a found signature is removed and the text
        /// trimmed, so identical repeats give one ID.
        /// </summary>
        public static List<long> GetFieldIDsFromDashboardFormula(string parsedFormula)
        {
            List<long> groupFieldIDs = new List<long>();
            string startFieldSignature = "{~{";
            int indxStartFieldSignature;
            int indxEndFieldSignature;
            string fieldSignature = null;
            long fieldId;
            string singleFieldSignature = null;
            string fieldSignatureWithoutBracket = null;
            while (parsedFormula.Contains(startFieldSignature))
            {
                indxStartFieldSignature = parsedFormula.IndexOf(startFieldSignature);
                indxEndFieldSignature = parsedFormula.IndexOf("}~}", indxStartFieldSignature) + "}~}".Length - 1;
                fieldSignature = parsedFormula.Substring(indxStartFieldSignature, indxEndFieldSignature - indxStartFieldSignature + 1);
                singleFieldSignature = fieldSignature.Remove(fieldSignature.Length - "}~}".Length, "}~}".Length);
                singleFieldSignature = singleFieldSignature.Remove(0, startFieldSignature.Length);
                if (singleFieldSignature.Contains("Field."))
                {
                    fieldSignatureWithoutBracket = singleFieldSignature.Remove(0, "Field.".Length);
                    if (fieldSignatureWithoutBracket.Contains('.'))
                    {
                        string[] fieldSignatureParts = fieldSignatureWithoutBracket.Split(new char[] { '.' });
                        fieldId = Int64.Parse(fieldSignatureParts[0]);
                        long colIdVal = Int64.Parse(fieldSignatureParts[1]);
                    }
                    else
                    {
                        fieldId = Int64.Parse(fieldSignatureWithoutBracket);
                    }   
                    groupFieldIDs.Add(fieldId);            
                }
                // Signatures without "Field." are removed as well, so the loop always moves past
                // them.
                parsedFormula = parsedFormula.Replace(fieldSignature, string.Empty).Trim();
            }
            return groupFieldIDs;
        }

        /// <summary>
        /// Reads the configuration afresh on every access; the static field only holds the latest
        /// value read.
        /// </summary>
        public static AuthenticationMode appAuthenticationMode
        {
            get
            {
                _appAuthenticationMode = getAuthenticationMode();
                return _appAuthenticationMode;
            }
        }

        /// <summary>
        /// Opens the configuration of the application root ("~") through WebConfigurationManager
        /// and returns the mode set by the authentication element of the system.web section group.
        /// </summary>
        public static AuthenticationMode getAuthenticationMode()
        {
            System.Configuration.Configuration wsMainConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            System.Web.Configuration.SystemWebSectionGroup wsSectionGroup = (SystemWebSectionGroup)wsMainConfig.GetSectionGroup("system.web");
            System.Web.Configuration.AuthenticationSection authenticationSection = wsSectionGroup.Authentication;
            return authenticationSection.Mode;
        }

        /// <summary>
        /// Rebuilds an AdvanceSearchPhrase from JSON by matching each top-level property name to a
        /// public property of the same name through reflection; unknown names are ignored, and
        /// properties not present keep the values of a new instance. Names written as
        /// &lt;Name&gt;k__BackingField are reduced to Name by removing that suffix from the whole
        /// text and the angle brackets from each name. The JSON token type decides the conversion,
        /// with several properties handled by name. An empty or null query returns a new, unfilled
        /// object.
        /// </summary>
        public static AdvanceSearchPhrase ReflectSearchPhraseJsonToObject(string SearchQuery)
        {
            AdvanceSearchPhrase objSearchPhrase = new AdvanceSearchPhrase();
            if (!string.IsNullOrEmpty(SearchQuery))
            {
                string jSONSearch = SearchQuery.Replace("k__BackingField", string.Empty);
                // The top level must be a JSON object because the parse result is cast to JObject;
                // only its direct properties are visited.
                dynamic parsedJSONObj = JsonConvert.DeserializeObject<Object>(jSONSearch);
                JObject parsedObj = (JObject)parsedJSONObj;

                Type objType = objSearchPhrase.GetType();
                foreach (JToken token in parsedObj.Children())
                {
                    if (token is JProperty)
                    {
                        var prop = token as JProperty;
                        string objPropertyName = prop.Name.Replace("<", string.Empty).Replace(">", string.Empty);
                        var objPropertyInfo = objType.GetProperty(objPropertyName);
                        if (objPropertyInfo != null)
                        {
                            if (prop.Value != null)
                            {
                                switch (prop.Value.Type)
                                {
                                    case JTokenType.Integer:
                                        // The long IDs and the alert's sliding dates are read as their text is.
                                        if (objPropertyName == "ContractID" || objPropertyName == "UserID" || objPropertyName == "RecipientID" || objPropertyName == "AlertDateToSliding" || objPropertyName == "AlertDateFromSliding")
                                        {
                                            // Jumps to the String case, where (string)prop.Value
                                            // gives the integer's text, so these names get the
                                            // string handling: Int64 for the three IDs and the
                                            // sliding-date mapping for the two alert fields.
                                            goto case JTokenType.String;
                                        }
                                        // A number outside the Int32 range fails this conversion.
                                        int objPropertyIntVal = (int)prop.Value;
                                        if (objPropertyName == "EventFromSlidingDate" || objPropertyName == "EventToSlidingDate")
                                        {
                                            // Event sliding dates arrive as integers and are
                                            // mapped to the enum through the table, so 8 becomes
                                            // Today.
                                            DateSlidingValues convertedValue = GetSlidingDateEnumValue(Convert.ToInt32(objPropertyIntVal));
                                            objPropertyInfo.SetValue(objSearchPhrase, convertedValue, null);
                                        }
                                        else
                                        {
                                            objPropertyInfo.SetValue(objSearchPhrase, objPropertyIntVal, null);
                                        }
                                        break;
                                    case JTokenType.Date:
                                        // A Date token appears when Json.NET recognises a string
                                        // as a date while parsing; it is assigned as a DateTime
                                        // without the local-time conversion applied to date ranges
                                        // below.
                                        DateTime objPropertyDateVal = (DateTime)prop.Value;
                                        objPropertyInfo.SetValue(objSearchPhrase, objPropertyDateVal, null);
                                        break;
                                    case JTokenType.String:
                                        string objPropertyStringVal = (string)prop.Value;

                                        // The four sliding-date names hold the stored integer as
                                        // text and use the same mapping as the integer case;
                                        // integers for the alert names reach here through the jump
                                        // above.
                                        if ((objPropertyName == "EventFromSlidingDate" || objPropertyName == "EventToSlidingDate") ||
                                        (objPropertyName == "AlertDateToSliding" || objPropertyName == "AlertDateFromSliding"))
                                        {
                                            // An empty string leaves the property at its default
                                            // instead of failing in Convert.ToInt32.
                                            if (string.IsNullOrEmpty(objPropertyStringVal))
                                            {
                                                break;
                                            }

                                            DateSlidingValues convertedValue = GetSlidingDateEnumValue(Convert.ToInt32(objPropertyStringVal));
                                            objPropertyInfo.SetValue(objSearchPhrase, convertedValue, null);
                                        }
                                        else if (objPropertyName == "EventTypeID" || objPropertyName == "DisplayCurrencyID")
                                        {
                                            if (string.IsNullOrEmpty(objPropertyStringVal))
                                            {
                                                break;
                                            }
                                            // The text "0" counts as no selection and leaves the
                                            // property unset; any other text must parse as an
                                            // integer or Convert.ToInt32 throws FormatException.
                                            if (objPropertyStringVal != "0")
                                            {
                                                objPropertyInfo.SetValue(objSearchPhrase, Convert.ToInt32(objPropertyStringVal), null);
                                            }
                                        }
                                        else if (objPropertyName == "ContractID" || objPropertyName == "UserID" || objPropertyName == "RecipientID")
                                        {
                                            if (string.IsNullOrEmpty(objPropertyStringVal))
                                            {
                                                break;
                                            }
                                            else if (objPropertyStringVal != "0")
                                            {
                                                // These three IDs are parsed as Int64, whereas
                                                // EventTypeID and DisplayCurrencyID above are parsed
                                                // as Int32.
                                                objPropertyInfo.SetValue(objSearchPhrase, Convert.ToInt64(objPropertyStringVal), null);
                                            }
                                        }
                                        else
                                        {
                                            objPropertyInfo.SetValue(objSearchPhrase, objPropertyStringVal, null);
                                        }
                                        break;
                                    case JTokenType.Float:
                                        // JSON floating-point numbers are narrowed to float, so
                                        // digits beyond single precision are lost and the target
                                        // property must accept a float.
                                        float objPropertyDecimalVal = (float)prop.Value;
                                        objPropertyInfo.SetValue(objSearchPhrase, objPropertyDecimalVal, null);
                                        break;
                                    case JTokenType.Boolean:
                                        bool objPropertyBoolVal = (bool)prop.Value;
                                        objPropertyInfo.SetValue(objSearchPhrase, objPropertyBoolVal, null);
                                        break;
                                    case JTokenType.Array:
                                        // Empty arrays are skipped, so the property keeps its
                                        // default instead of getting an empty list.
                                        if (prop.Value.HasValues)
                                        {

                                            if (objPropertyName == "Fields")
                                            {
                                                List<FieldSearchItem> collectionFields = new List<FieldSearchItem>();
                                                var objPropertyArray = prop.Value.ToArray();
                                                foreach (JToken item in objPropertyArray)
                                                {
                                                    string stringifiedObject = item.ToString();
                                                    // The angle brackets are stripped from each item's
                                                    // text just as for the top-level names; the
                                                    // backing-field suffix was already removed from the
                                                    // whole text at the start.
                                                    stringifiedObject = stringifiedObject.Replace("<", string.Empty).Replace(">", string.Empty);
                                                    FieldSearchItem objCollectedField = JsonConvert.DeserializeAnonymousType(stringifiedObject, new FieldSearchItem());
                                                    collectionFields.Add(objCollectedField);
                                                }
                                                objPropertyInfo.SetValue(objSearchPhrase, collectionFields, null);
                                            }
                                            else if (objPropertyName == "ContractTypeIDs" || objPropertyName == "StatusIDs" || objPropertyName == "EventTypeIDs" || objPropertyName == "ParentContractIDs" || objPropertyName == "ChildContractIDs" || objPropertyName == "RelatedItemIDs")
                                            {
                                                var objPropertyArray = prop.Value.ToArray();
                                                List<int> collectionIds = new List<int>();
                                                foreach (JToken intItem in objPropertyArray)
                                                {
                                                    collectionIds.Add(Convert.ToInt32(intItem));
                                                }
                                                objPropertyInfo.SetValue(objSearchPhrase, collectionIds, null);
                                            }
                                        }
                                        break;
                                    default:
                                        // Objects, JSON nulls and other token types land here;
                                        // only the three date-range properties are read, and only
                                        // when the value has content, so an explicit null is
                                        // skipped.
                                        if (objPropertyName == "EventDate" || objPropertyName == "UpdateDate" || objPropertyName == "AlertDate")
                                        {
                                            if (prop.Value.HasValues)
                                            {
                                                DateRange Range = new DateRange();
                                                Range = JsonConvert.DeserializeObject<DateRange>(prop.Value.ToString());
                                                if (Range.EndDate != null)
                                                {
                                                    // ToLocalTime converts UTC and unspecified-kind
                                                    // values to the server's local time and leaves
                                                    // values already marked local as they are.
                                                    Range.EndDate = Range.EndDate.Value.ToLocalTime();
                                                }
                                                if (Range.StartDate != null)
                                                {
                                                    Range.StartDate = Range.StartDate.Value.ToLocalTime();
                                                }

                                                objPropertyInfo.SetValue(objSearchPhrase, Range, null);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return objSearchPhrase;
        }

        /// <summary>
        /// Maps stored integers to DateSlidingValues through an explicit table, so the result does
        /// not depend on the enum's own numeric values. Zero, negatives, 22 and anything above 30
        /// have no case and give SpecificDate.
        /// </summary>
        public static DateSlidingValues GetSlidingDateEnumValue(int intVal)
        {
            DateSlidingValues convertedSlidingDate = DateSlidingValues.SpecificDate;
            if (intVal >= 0) // incase a value outside of the range of enum exists.
            {
                switch (intVal)
                {
                    case 1:
                        {
                            convertedSlidingDate = DateSlidingValues.HasNoValue;
                            break;
                        }
                    case 2:
                        {
                            convertedSlidingDate = DateSlidingValues.HasValue;
                            break;
                        }
                    case 3:
                        {
                            convertedSlidingDate = DateSlidingValues.Yesterday;
                            break;
                        }
                    case 4:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfPreviousWeek;
                            break;
                        }
                    case 5:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfPreviousMonth;
                            break;
                        }
                    case 6:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfPreviousQuarter;
                            break;
                        }
                    case 7:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfPreviousYear;
                            break;
                        }
                    case 8:
                        {
                            convertedSlidingDate = DateSlidingValues.Today;
                            break;
                        }
                    case 9:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfCurrentWeek;
                            break;
                        }
                    case 10:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfCurrentMonth;
                            break;
                        }
                    case 11:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfCurrentQuarter;
                            break;
                        }
                    case 12:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfCurrentYear;
                            break;
                        }
                    case 13:
                        {
                            convertedSlidingDate = DateSlidingValues.Tomorrow;
                            break;
                        }
                    case 14:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfNextWeek;
                            break;
                        }
                    case 15:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfNextMonth;
                            break;
                        }
                    case 16:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfNextQuarter;
                            break;
                        }
                    case 17:
                        {
                            convertedSlidingDate = DateSlidingValues.BeginningOfNextYear;
                            break;
                        }
                    case 18:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfPreviousWeek;
                            break;
                        }
                    case 19:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfPreviousMonth;
                            break;
                        }
                    case 20:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfPreviousQuarter;
                            break;
                        }
                    case 21:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfPreviousYear;
                            break;
                        }
                    case 23:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfCurrentWeek;
                            break;
                        }
                    case 24:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfCurrentMonth;
                            break;
                        }
                    case 25:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfCurrentQuarter;
                            break;
                        }
                    case 26:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfCurrentYear;
                            break;
                        }
                    case 27:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfNextWeek;
                            break;
                        }
                    case 28:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfNextMonth;
                            break;
                        }

                    case 29:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfNextQuarter;
                            break;
                        }
                    case 30:
                        {
                            convertedSlidingDate = DateSlidingValues.EndOfNextYear;
                            break;
                        }
                }
            }
            return convertedSlidingDate;
        }


        /// <summary>
        /// Copies each single ID (contract type, status, parent, child, related item, event type)
        /// into its matching list when it is greater than zero, creating the list if it is null.
        /// The single ID stays set, and each call appends again, so calling this twice lists the
        /// same ID twice.
        /// </summary>
        public static void MoveStaticIDToMultipleIDs(ref AdvanceSearchPhrase searchPhrase)
        {
            if (searchPhrase.ContractTypeID != null)
            {
                if (searchPhrase.ContractTypeID > 0 && searchPhrase.ContractTypeID != null)
                {
                    if (searchPhrase.ContractTypeIDs == null)
                    {
                        searchPhrase.ContractTypeIDs = new List<int>();
                    }
                    // Convert.ToInt32 unwraps the nullable value, already known here to be
                    // positive.
                    searchPhrase.ContractTypeIDs.Add(Convert.ToInt32(searchPhrase.ContractTypeID));
                }
            }
            if (searchPhrase.StatusID != null)
            {
                if (searchPhrase.StatusID > 0 && searchPhrase.StatusID != null)
                {
                    if (searchPhrase.StatusIDs == null)
                    {
                        searchPhrase.StatusIDs = new List<int>();
                    }
                    searchPhrase.StatusIDs.Add(Convert.ToInt32(searchPhrase.StatusID));
                }
            }
            if (searchPhrase.ParentContractID != null)
            {
                if (searchPhrase.ParentContractID > 0 && searchPhrase.ParentContractID != null)
                {
                    if (searchPhrase.ParentContractIDs == null)
                    {
                        searchPhrase.ParentContractIDs = new List<int>();
                    }
                    searchPhrase.ParentContractIDs.Add(Convert.ToInt32(searchPhrase.ParentContractID));
                }
            }
            if (searchPhrase.ChildContractID != null)
            {
                if (searchPhrase.ChildContractID > 0 && searchPhrase.ChildContractID != null)
                {
                    if (searchPhrase.ChildContractIDs == null)
                    {
                        searchPhrase.ChildContractIDs = new List<int>();
                    }
                    searchPhrase.ChildContractIDs.Add(Convert.ToInt32(searchPhrase.ChildContractID));
                }
            }
            if (searchPhrase.RelatedItemID != null)
            {
                if (searchPhrase.RelatedItemID > 0 && searchPhrase.RelatedItemID != null)
                {
                    if (searchPhrase.RelatedItemIDs == null)
                    {
                        searchPhrase.RelatedItemIDs = new List<int>();
                    }
                    searchPhrase.RelatedItemIDs.Add(Convert.ToInt32(searchPhrase.RelatedItemID));
                }
            }
            if (searchPhrase.EventTypeID != null)
            {
                if ((searchPhrase.EventTypeID > 0) && (searchPhrase.EventTypeID != null))
                {
                    if (searchPhrase.EventTypeIDs == null)
                    {
                        searchPhrase.EventTypeIDs = new List<int>();
                    }
                    searchPhrase.EventTypeIDs.Add(Convert.ToInt32(searchPhrase.EventTypeID));
                }
            }
        }
        /// <summary>
        /// Picks the part of a multi-language text marked for one culture: the text between "►{" +
        /// culture + "[" and the next "]}◄" after it. With culture "fr",
        /// "►{en[Hello]}◄►{fr[Bonjour]}◄" gives "Bonjour". Only the first marked part for that
        /// culture is read; with no marker for it, or no closing mark after it, the original text
        /// comes back whole, markers included. The culture is trimmed first, and the search is
        /// case-sensitive.
        /// </summary>
        public static string GetCutlureText(string originalText, string CultureIdentifier)
        {
            if (string.IsNullOrWhiteSpace(originalText))
                return originalText;

            if (string.IsNullOrEmpty(CultureIdentifier))
                return originalText;

            string pattern = "►{" + CultureIdentifier.Trim() + "[";
            string endPattern = "]}◄";
            string Content = originalText;
            if (Content.Contains(pattern))
            {
                int startIndex = Content.IndexOf(pattern);
                int endIndex = Content.IndexOf(endPattern, startIndex);
                if (startIndex >= 0 && endIndex >= 0)
                {
                    // The slice starts right after the opening mark and ends right before the
                    // closing one; for "►{fr[" the five-character mark is skipped, leaving
                    // "Bonjour".
                    string result = Content.Substring(startIndex + pattern.Length, endIndex - startIndex - pattern.Length);
                    return result;
                }


            }
            return originalText;
        }
        /// <summary>
        /// Wraps the text in a CDATA section and returns its markup, so a&lt;b becomes
        /// &lt;![CDATA[a&lt;b]]&gt; and its markup characters pass into XML without escaping; the
        /// XmlDocument only serves to create the node.
        /// </summary>
        public static string GetCDataText(string originalText)
        {
            System.Xml.XmlDocument updatableDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode outterCDataSection = updatableDoc.CreateCDataSection(originalText);
            return outterCDataSection.OuterXml;
        }
    }
}
