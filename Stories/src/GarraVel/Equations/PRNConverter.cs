/*
 * Turns an infix expression into a list of postfix terms with the shunting-yard method. Operands
 * go straight to the output, while operators wait on a stack until one of lower priority or a
 * closing bracket arrives. Tokens are found by padding every separator with spaces and then
 * splitting on spaces, so operands need no spaces around them.
 */
using System;
using System.Collections.Generic;

namespace GarraVel.Equations
{
    public class PRNConverter
    {
        /// <summary>
        /// '!' alone and '=' alone are not separators, so "!flag" stays one term; "&lt;=" and
        /// "&gt;=" are formed after padding.
        /// </summary>
        private string[] seperators = new string[]
        {
            "+", "-", "*", "/", "==", "!=", "<", ">", "||", "&&", "(", ")"
        };

        public List<string> convert(string expression)
        {
            List<string> outputStack = new List<string>();
            List<string> operatorStack = new List<string>();

            string buffer = expression;
            foreach (string s in seperators)
            {
                // Padding also splits "-" off a number, so "-3" becomes the two terms "-" and "3".
                buffer = buffer.Replace(s, " " + s + " ");
            }

            // Padding "<" turns "a<=b" into "a < =b"; this rejoins it to "a <= b".
            buffer = buffer.Replace("< =", "<= ");
            buffer = buffer.Replace("> =", ">= ");

            string[] terms = buffer.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string term in terms)
            {
                if (isOperator(term))
                {
                    switch (term)
                    {
                        // '(' is stacked without popping anything; its priority of 0 then stops
                        // the popping loop below, so operators inside brackets never pass it.
                        case "(":
                            {
                                operatorStack.Add(term);
                                break;
                            }
                        case ")":
                            {
                                string top;
                                // Moves operators to the output until the matching '(' comes off,
                                // and drops that bracket.
                                while ((top = operatorStack.PopLast()) != "(")
                                {
                                    outputStack.Add(top);
                                }

                                break;
                            }
                            
                        default:
                            {
                                while (operatorStack.Count > 0)
                                {
                                    // Popping on equal priority makes operators of one level
                                    // left-associative: "a - b + c" gives a b - c +, while "a + b
                                    // * c" gives a b c * +.
                                    if (GetPriority(term) <= GetPriority(operatorStack.Last()))
                                    {
                                        outputStack.Add(operatorStack.PopLast());
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                operatorStack.Add(term);
                                break;
                            }
                    }
                }
                else
                {
                    outputStack.Add(term);
                }
            }

            while (operatorStack.Count > 0)
            {
                outputStack.Add(operatorStack.PopLast());
            }

            return outputStack;
        }

        /// <summary>
        /// Larger numbers bind tighter; brackets and anything unknown get 0.
        /// </summary>
        protected int GetPriority(string aOperator)
        {
            if (aOperator != null)
            {
                switch (aOperator)
                {
                    case "*":
                    case "/":
                        return 1000;
                    case "+":
                    case "-":
                        return 900;
                    case "<":
                    case ">":
                    case "<=":
                    case ">=":
                        return 800;
                    case "==":
                    case "!=":
                        return 700;
                    case "&&":
                        return 600;
                    case "||":
                        return 500;
                }
            }

            return 0;
        }

        protected bool isOperator(string term)
        {
            if (Array.IndexOf(seperators, term) >= 0)
            {
                return true;
            }

            // "<=" and ">=" only appear after the rejoining step, so they are checked here in
            // addition to the separator list.
            if (term == "<=" || term == ">=")
            {
                return true;
            }

            return false;
        }
    }
}
