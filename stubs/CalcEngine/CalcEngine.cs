// Stand-in for the CalcEngine formula library, which no registry serves: the one member the
// application calls, Parse, evaluates an Excel-style formula through NCalc and gives the value as text.
using System;
using System.Globalization;
using System.Linq;
using NCalc;
using NCalc.Handlers;

namespace CalcEngine
{
    public class CalcEngine
    {
        /// <summary>
        /// Evaluates the formula (numbers, + - * / ^, comparisons, IF, AND, OR, NOT, SUM, AVERAGE,
        /// COUNT, MAX, MIN, STDEV, VAR, ROUND, ABS) and returns its value as invariant text; a true
        /// or false result is given as 1 or 0.
        /// </summary>
        public object Parse(string expression)
        {
            var e = new Expression(expression.Replace("<>", "!="), CultureInfo.InvariantCulture);
            e.EvaluateFunction += evaluateFunction;
            return text(e.Evaluate());
        }

        private static string text(object value)
        {
            if (value is object[])
                throw new ArgumentException("A list of values is not a formula's value.");
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is IConvertible && !(value is string))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static double number(object value)
        {
            if (value is bool)
                return (bool)value ? 1 : 0;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static void evaluateFunction(string name, FunctionEventArgs args)
        {
            FunctionData p = args.Parameters;
            Func<double[]> values = () => Enumerable.Range(0, p.Count).Select(i => number(p.Evaluate(i))).ToArray();
            switch (name.ToUpperInvariant())
            {
                case "IF":
                    args.Result = number(p.Evaluate(0)) != 0
                        ? p.Evaluate(1)
                        : (p.Count > 2 ? p.Evaluate(2) : (object)false);
                    break;
                case "AND":
                    args.Result = values().All(v => v != 0);
                    break;
                case "OR":
                    args.Result = values().Any(v => v != 0);
                    break;
                case "NOT":
                    args.Result = values()[0] == 0;
                    break;
                case "SUM":
                    args.Result = values().Sum();
                    break;
                case "AVERAGE":
                    args.Result = values().Average();
                    break;
                case "COUNT":
                    args.Result = (double)p.Count;
                    break;
                case "MAX":
                    args.Result = values().Max();
                    break;
                case "MIN":
                    args.Result = values().Min();
                    break;
                case "STDEV":
                    args.Result = Math.Sqrt(variance(values()));
                    break;
                case "VAR":
                    args.Result = variance(values());
                    break;
                case "ROUND":
                    {
                        double[] v = values();
                        args.Result = Math.Round(v[0], v.Length > 1 ? (int)v[1] : 0, MidpointRounding.AwayFromZero);
                    }
                    break;
                case "ABS":
                    args.Result = Math.Abs(values()[0]);
                    break;
            }
        }

        /// <summary>
        /// The sample variance, as Excel's VAR gives it.
        /// </summary>
        private static double variance(double[] v)
        {
            if (v.Length < 2)
                return 0;
            double mean = v.Average();
            return v.Sum(x => (x - mean) * (x - mean)) / (v.Length - 1);
        }
    }
}
