/*
 * Holds one global variable from the book export, typed as Boolean or Integer, and reports changes
 * through onValueChanged. The typed properties throw on a type mismatch and notify only when the
 * stored value actually changes. The Get and Set methods wrap those properties, logging and
 * returning a default instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using GarraVel.Equations;
using UnityEngine;

namespace Stories
{
    public class ArticyVariable : IVariable
    {
        public Action onValueChanged;

        public string name;
        public ArticyVariableType type = ArticyVariableType.UNSET;

        /// <summary>
        /// Holds a boxed bool or int that matches type; it stays null when the type is unknown.
        /// </summary>
        protected object value;

        public bool boolValue
        {
            get
            {
                if (type != ArticyVariableType.Boolean)
                    throw new Exception("Get variable type mismatch! Bollean expected, found" + type);

                return (bool)value;
            }

            set
            {
                if (type != ArticyVariableType.Boolean)
                    throw new Exception("Set variable type mismatch! Bollean expected, found" + type);

                // A null value counts as a change, so the first assignment always notifies.
                if (this.value == null || (bool)this.value != value)
                {
                    this.value = value;
                    NotifyChange();
                }
            }
        }

        public int intValue
        {
            get
            {
                if (type != ArticyVariableType.Integer)
                    throw new Exception("Get variable type mismatch! Int expected, found" + type);

                return (int)value;
            }
            set
            {
                if (type != ArticyVariableType.Integer)
                    throw new Exception("Set variable type mismatch! Int expected, found" + type);

                if (this.value == null || (int)this.value != value)
                {
                    this.value = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// type is set before the value because the setters throw unless the type already matches.
        /// A Boolean is true only for the exact text "True". An Integer value that int.Parse cannot
        /// read throws. An unknown type leaves type UNSET and value null.
        /// </summary>
        public ArticyVariable(IDictionary data)
        {
            name = data.TryGetDictionaryElement<string>("Variable");

            var stringType = data.TryGetDictionaryElement<string>("Type");
            var stringValue = data.TryGetDictionaryElement<string>("Value");
            switch (stringType)
            {
                case "Boolean":
                    type = ArticyVariableType.Boolean;
                    boolValue = stringValue == "True";
                    break;
                case "Integer":
                    type = ArticyVariableType.Integer;
                    intValue = int.Parse(stringValue);
                    break;
                default:
                    Debug.Log("Uknown variable type!" + stringType + " for variable " + name);
                    break;
            }
        }

        public bool CompareType(IVariable other)
        {
            // Comparing with a variable of another class logs an error and returns false instead
            // of throwing.
            var articyVariable = other as ArticyVariable;
            if(articyVariable == null)
            {
                Debug.LogError("Articy Variable can only be compared with other Articy Variables!");
                return false;
            }

            return articyVariable.type == this.type;
        }

        /// <summary>
        /// On a type mismatch this logs and returns false instead of throwing as the property does.
        /// </summary>
        public bool GetBoolValue()
        {
            if (type != ArticyVariableType.Boolean)
            {
                Debug.LogError("Trying to access an " + type + " variable as Boolean. (" + name + ")");
                return false;
            }

            return boolValue;
        }

        /// <summary>
        /// On a type mismatch this logs and returns 0.
        /// </summary>
        public int GetIntValue()
        {
            if (type != ArticyVariableType.Integer)
            {
                Debug.LogError("Trying to access an " + type + " variable as Integer. (" + name + ")");
                return 0;
            }

            return intValue;
        }

        public bool IsBoolean()
        {
            return type == ArticyVariableType.Boolean;
        }

        public bool IsInteger()
        {
            return type == ArticyVariableType.Integer;
        }

        /// <summary>
        /// A set with a mismatched type is logged and ignored.
        /// </summary>
        public void SetBoolValue(bool value)
        {
            if (type != ArticyVariableType.Boolean)
            {
                Debug.LogError("Trying to set an " + type + " variable as Boolean. (" + name + ")");
                return;
            }

            boolValue = value;
        }

        public void SetIntValue(int value)
        {
            if (type != ArticyVariableType.Integer)
            {
                Debug.LogError("Trying to set an " + type + " variable as Integer. (" + name + ")");
                return;
            }

            intValue = value;
        }

        public string GetValueAsString()
        {
            // An unset value prints as the text "null"; otherwise the boxed value's ToString
            // gives, for example, "True" or "42".
            if (value == null)
                return "null";

            return value.ToString();
        }

        protected void NotifyChange()
        {
            onValueChanged?.Invoke();
        }
    }
}
