/*
 * Evaluates text conditions and assignments over named variables supplied by an IVariableProvider.
 * PRNConverter turns an expression into postfix terms, which are then reduced on a stack where
 * every intermediate value travels as a string: numbers as digits and booleans as "True"/"False".
 * Each binary step picks boolean, integer or variable handling from what its operands look like,
 * reading variables through the provider. CalculateEquation also splits off an assignment target
 * and writes the result back into that variable, while ValidateCondition reduces a condition to a
 * bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel.Equations
{
    public class EquationSolver
    {
        protected IVariableProvider variableProvider;
        protected string[] arythmeticOperators = new string[] { "+", "-", "*", "/" };
        /// <summary>
        /// Two-character operators come before "&gt;" and "&lt;" so CalculateEquation strips
        /// "&lt;=" and "&gt;=" whole; stripping "&lt;" first would leave a lone "=" that looks like
        /// an assignment.
        /// </summary>
        protected string[] logicOperators = new string[] { "||", "&&", "==", "!=", "<=", ">=", ">", "<" };
        protected string[] assignOperators = new string[] { "+=", "-=", "*=", "/=", "=" };
        protected PRNConverter prnConventer = new PRNConverter();

        public EquationSolver(IVariableProvider variableProvider)
        {
            this.variableProvider = variableProvider;
        }

        public bool ValidateCondition(string condition)
        {
            // An empty or null condition counts as met.
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }

            string result = this.ResolveComplexExpression(condition);
            // A failed reduction returns an empty string and reads as false; otherwise the text
            // must be "True" or "False", which bool.Parse accepts in any case.
            return !string.IsNullOrEmpty(result) && bool.Parse(result);
        }

        public string CalculateEquation(string equation)
        {
            // Comparison operators are blanked out of a copy so that only assignment '='
            // characters remain. For "x = a == b" the copy is "x = a   b", which splits into the
            // target "x"; the right side " a == b" is then taken from the untouched original.
            string rhs = equation;
            for (int i = 0; i < this.logicOperators.Length; i++)
            {
                rhs = rhs.Replace(this.logicOperators[i], " ");
            }

            string[] arr = rhs.Split(new char[]
            {
                '='
            });

            string lhs = string.Empty;
            if (arr.Length > 1)
            {
                // The character before '=' tells a compound operator from plain '='. For "x += 3"
                // the left part is "x +", giving "+=". "x = 5" gives " =", which is not in
                // assignOperators.
                string assignOpSrc = arr[0][arr[0].Length - 1] + "=";
                if (Array.IndexOf(this.assignOperators, assignOpSrc) == -1)
                {
                    lhs = arr[0].Trim();
                    rhs = equation.Substring(equation.IndexOf("=") + 1);
                }
                else
                {
                    lhs = arr[0].Substring(0, arr[0].Length - 1).Trim();
                    // The compound form is rewritten against the target's current value: "x += 3"
                    // becomes "x +( 3)". The brackets keep the right side together against
                    // operator priority, so "x *= 2 + 1" becomes "x *( 2 + 1)".
                    rhs = rhs.Replace(assignOpSrc, assignOpSrc[0] + "(") + ")";
                }
            }
            else
            {
                rhs = equation;
            }

            string result = this.ResolveComplexExpression(rhs);
            if (lhs != string.Empty)
            {
                // A missing target logs an error and skips the write, but the result is still
                // returned; variables that are neither boolean nor integer are left unchanged.
                IVariable var = this.GetVariable(lhs);
                if (var != null)
                {
                    if (var.IsBoolean())
                    {
                        var.SetBoolValue(bool.Parse(result));
                    }
                    else if (var.IsInteger())
                    {
                        var.SetIntValue(int.Parse(result));
                    }
                }
            }

            return result;
        }

        protected string ResolveComplexExpression(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return string.Empty;
            }

            List<string> terms = this.prnConventer.convert(expression);
            // Several terms form a postfix sequence. Operands are stacked, and each operator
            // replaces the top two with its result. For "a + 1 > b" the terms are a 1 + b >; with
            // a = 4 and b = 3 this stacks "5" and then "True".
            if (terms.Count > 1)
            {
                List<string> result = new List<string>();
                for (int i = 0; i < terms.Count; i++)
                {
                    if (this.IsOperator(terms[i]))
                    {
                        if (result.Count < 2)
                        {
                            UnityEngine.Debug.LogError("Expression '" + expression + "' was parsed to invalid RPN representation. To few terms!");
                            return string.Empty;
                        }

                        // The right operand comes off first, so arg1 and arg2 keep their written
                        // order for "-", "/" and comparisons.
                        string arg2 = result.PopLast();
                        string arg1 = result.PopLast();
                        result.Push(this.ResolveOperation(arg1, arg2, terms[i]));
                    }
                    else
                    {
                        result.Add(terms[i]);
                    }
                }

                if (result.Count != 1)
                {
                    UnityEngine.Debug.LogError("Condition '" + expression + "' was parsed to invalid RPN representation. Wrong amount of items on stack at the end of resolving! " + result.Count);
                    return string.Empty;
                }

                return result[0];
            }
            else
            {
                // With zero or one term this is a lone literal or variable, possibly prefixed with
                // '!'. The converter leaves '!' attached because '!' alone is not one of its
                // separators.
                expression = terms.Count == 1 ? terms[0] : expression;
                string v = expression;
                bool positive = true;
                if (v[0] == '!')
                {
                    positive = false;
                    v = expression.Substring(1);
                }

                if (this.IsBoolean(v))
                {
                    return this.ResolveOperation(v, "true", !positive ? "!=" : "==");
                }
                else if (this.IsInteger(v))
                {
                    int int_value = this.GetInteger(expression);
                    return int_value.ToString();
                }
                else if (this.variableProvider.GetVariable(v) == null || this.variableProvider.GetVariable(v).IsBoolean())
                {
                    return this.ResolveOperation(expression, "true", "==");
                }
                else
                {
                    return this.GetInteger(expression).ToString();
                }
            }
        }

        protected bool IsOperator(string term)
        {
            return this.IsLogicOperator(term) || this.IsArythmeticOperator(term);
        }

        protected bool IsLogicOperator(string term)
        {
            return Array.IndexOf(this.logicOperators, term) >= 0;
        }

        protected bool IsArythmeticOperator(string term)
        {
            return Array.IndexOf(this.arythmeticOperators, term) >= 0;
        }

        /// <summary>
        /// Operand text decides the branch in this order. A boolean literal or a leading '!' on
        /// either side makes both operands booleans. Otherwise an integer literal on either side
        /// makes both integers. Otherwise both must be variables of the same type. Results of
        /// earlier steps re-enter as literals, since "True"/"False" pass IsBoolean and numbers pass
        /// int.TryParse.
        /// </summary>
        protected string ResolveOperation(string arg1, string arg2, string operation)
        {
            if (this.IsBoolean(arg1) || this.IsBoolean(arg2) || arg1.StartsWith("!") || arg2.StartsWith("!"))
            {
                // In this branch an unknown or non-boolean variable counts as false.
                bool bool_result = this.TestBooleans(this.GetBoolean(arg1), this.GetBoolean(arg2), operation);
                return bool_result.ToString();
            }
            else if (this.IsInteger(arg1) || this.IsInteger(arg2))
            {
                if (this.IsLogicOperator(operation))
                {
                    bool bool_result2 = this.TestIntegers(this.GetInteger(arg1), this.GetInteger(arg2), operation);
                    return bool_result2.ToString();
                }

                // Names that are not integer variables count as 0 here, so "x + 1" with no
                // variable x yields "1".
                int integer_result = this.ResolveIntegersEquation(this.GetInteger(arg1), this.GetInteger(arg2), operation);
                return integer_result.ToString();
            }
            else
            {
                IVariable var1 = this.GetVariable(arg1);
                IVariable var2 = this.GetVariable(arg2);

                if (null == var1 || null == var2)
                {
                    return "false";
                }

                if (!var1.CompareType(var2))
                {
                    UnityEngine.Debug.LogError("Variable types mismatch!" + arg1 + ", " + arg2);
                    return "false";
                }

                if (var1.IsBoolean())
                {
                    bool bool_result3 = this.TestBooleans(var1.GetBoolValue(), var2.GetBoolValue(), operation);
                    return bool_result3.ToString();
                }
                else if (var1.IsInteger())
                {
                    if (this.IsLogicOperator(operation))
                    {
                        bool bool_result4 = this.TestIntegers(var1.GetIntValue(), var2.GetIntValue(), operation);
                        return bool_result4.ToString();
                    }

                    int integer_result2 = this.ResolveIntegersEquation(var1.GetIntValue(), var2.GetIntValue(), operation);
                    return integer_result2.ToString();
                }
                else
                {
                    return "false";
                }
            }
        }

        /// <summary>
        /// Only "==", "!=", "||" and "&amp;&amp;" are defined for booleans; any other operator,
        /// such as "&lt;", gives false.
        /// </summary>
        protected bool TestBooleans(bool arg1, bool arg2, string cOperator)
        {
            if (cOperator == "==")
            {
                return arg1 == arg2;
            }

            if (cOperator == "!=")
            {
                return arg1 != arg2;
            }

            if (cOperator == "||")
            {
                return arg1 || arg2;
            }

            if (cOperator == "&&")
            {
                return arg1 && arg2;
            }

            return false;
        }

        protected bool TestIntegers(int arg1, int arg2, string cOperator)
        {
            if (cOperator == "==")
            {
                return arg1 == arg2;
            }

            if (cOperator == "!=")
            {
                return arg1 != arg2;
            }

            if (cOperator == "<=")
            {
                return arg1 <= arg2;
            }

            if (cOperator == ">=")
            {
                return arg1 >= arg2;
            }

            if (cOperator == "<")
            {
                return arg1 < arg2;
            }

            return cOperator == ">" && arg1 > arg2;
        }

        protected int ResolveIntegersEquation(int arg1, int arg2, string cOperator)
        {
            if (cOperator == "+")
            {
                return arg1 + arg2;
            }

            if (cOperator == "-")
            {
                return arg1 - arg2;
            }

            if (cOperator == "*")
            {
                return arg1 * arg2;
            }

            if (cOperator == "/")
            {
                // Integer division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3; a zero
                // divisor throws DivideByZeroException.
                return arg1 / arg2;
            }

            UnityEngine.Debug.LogError("Unknown integer operation! " + cOperator);
            return arg1;
        }

        protected bool IsBoolean(string value)
        {
            string sVal = value.ToLower();
            return sVal == "true" || sVal == "false";
        }

        protected bool GetBoolean(string value)
        {
            if (this.IsBoolean(value))
            {
                return bool.Parse(value);
            }

            string s = value;
            bool positive = true;
            // '!' negates a boolean variable's value; a missing or non-boolean variable gives
            // false before any negation.
            if (value[0] == '!')
            {
                s = value.Substring(1, value.Length - 1);
                positive = false;
            }

            IVariable var = this.GetVariable(s);
            if (var != null && var.IsBoolean())
            {
                return positive ? var.GetBoolValue() : !var.GetBoolValue();
            }

            return false;
        }

        protected bool IsInteger(string value)
        {
            int ret = 0;
            return int.TryParse(value, out ret);
        }

        protected int GetInteger(string value)
        {
            int ret = 0;
            if (int.TryParse(value, out ret))
            {
                return ret;
            }

            // Falls back to an integer variable of that name; anything else, including a boolean
            // variable, reads as 0.
            IVariable var = this.GetVariable(value);
            if (var != null && var.IsInteger())
            {
                return var.GetIntValue();
            }

            return 0;
        }

        protected IVariable GetVariable(string name)
        {
            IVariable var = this.variableProvider.GetVariable(name);
            if (var != null)
            {
                return var;
            }

            UnityEngine.Debug.LogError("Condition is trying to access unexisting variable " + name);
            return null;
        }
    }
}
