/*
 * Holds the static token tables used by the script evaluator: assignment, reference, bracket and
 * parenthesis characters, math operators and comparators. SetupOperators builds the operators
 * array from them. Engine.Awake calls Initialize, and the Operators extension builds the array on
 * demand if it is still null.
 */
using System.Collections.Generic;

namespace VS.Scripting{

    [System.Serializable]
    public class VoidScriptDefinition{

        public static string[] operators;

        public static char assignOperator = '=';
        public static string referenceOperator = "->";

        public static char parameterListStart = '(', parameterListEnd = ')';
        public static char arrayStart = '[', arrayEnd = ']';

        public static char[] mathOperators = new char[]{'+', '-','*', '/', '^'}; //Without assignOp ('+', '-', '*', '/', '^')
        public static string[] comparators = new string[]{"==", "<", "<=", ">", ">=", "!="}; //Binary comparators

        //Not implemented yet
        public static char numbersStart = '0', numbersEnd = '9';

        //Creates full set of operands
        public static void SetupOperators(){

            List<string> operatorList = new List<string>();

            //=
            operatorList.Add(assignOperator+string.Empty);

            //->
            operatorList.Add(referenceOperator);

            //Math with and without assign op in front; "+", "=+"; "-", "=-"; "/", "=/"; "*", "=*"; "^", "=^"
            foreach(char c in mathOperators){
                // Each math operator adds a plain form and an "=" form, so the array reads "=",
                // "->", "+", "=+", "-", "=-" and so on, twelve entries in all.
                operatorList.Add(c+string.Empty);
                operatorList.Add(assignOperator+string.Empty+c);
            }

            //Cast
            operators = operatorList.ToArray();

        }

        public static void Initialize(){
            SetupOperators();
        }

    }

    //Local extension for easier usage
    public static class VoidScriptDefinitionExtensions{
        public static string[] Operators(this VoidScript script){

            if(VoidScriptDefinition.operators == null)
                VoidScriptDefinition.SetupOperators();

            return VoidScriptDefinition.operators;
        }
        /// <summary>
        /// Returns the shared static array, so a caller that edits it changes it for every script.
        /// </summary>
        public static string[] Comparators(this VoidScript script){
            return VoidScriptDefinition.comparators;
        }
    }

}
