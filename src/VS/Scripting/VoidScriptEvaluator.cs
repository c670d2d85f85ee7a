using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VS.Utility.String;

namespace VS.Scripting{

    public class VoidScriptEvaluator{

        protected VoidScript script;
        protected string code; //Script without whitespaces
        private Stack<object> stack;

        public VoidScriptEvaluator(VoidScript script){
            this.script = script;
            stack = new Stack<object>();
        }

        public VoidScript Script{get{return script;}}

        //Evaluates the statement for validity;
        //The same function can also be used to execute the function calls / assignments inside the statement
        //Returns given error code if an error occurred during evaluation; ExecutionResult.GOOD on success
        public ExecutionResult EvaluateStatement(string statement){

            stack.Clear();
            // Only spaces are removed; tabs and newlines stay in the code.
            this.code = statement.Replace(" ", string.Empty); //Remove whitespaces
            
            //Assignments, IsValid returns result
            var result = IsValidStatement();
            if(result != ExecutionResult.GOOD && result != ExecutionResult.NOT_AN_ASSIGNMENT){
                return result;
            }
            
            //Function calls
            result = IsValidFunctionCall();
            if(result != ExecutionResult.GOOD && result != ExecutionResult.NOT_A_FUNCTION){
                return result;
            }
            
            return ExecutionResult.GOOD;
            
        }

        /// <summary>
        /// Splits the right side at every math operator; with no operators the list stays empty and
        /// nothing is logged.
        /// </summary>
        private ExecutionResult ExecuteAssignment(List<int> equals, int rightStart){

            string right = code.Substring(rightStart);
            List<int> mathOccurences = StringUtils.GetOccurencesOfAll (right, VoidScriptDefinition.mathOperators);

            //Cut string up in parts
            List<string> identifiers = new List<string>();

            string identifier = string.Empty;
            for(int i = 0; i < mathOccurences.Count; i++){
                // The text before the first operator is taken once, then each step adds the text
                // up to the next operator or the end, so "a+b*c" gives a, b, c.
                if(i == 0){
                    identifier = right.Substring (0, mathOccurences [i]);
                    Debug.Log("Identifier: "+identifier);
                    identifiers.Add(identifier);
                }

                if(i + 1 == mathOccurences.Count){
                    identifier = right.Substring(mathOccurences[i]+1, right.Length - (mathOccurences[i]+1));
                }else{
                    identifier = right.Substring(mathOccurences[i]+1, mathOccurences[i+1] - (mathOccurences[i]+1));
                }

                identifiers.Add(identifier);
                Debug.Log ("Identifier: " + identifier);
            }

            return ExecutionResult.GOOD;

        }

        private bool IsANumber(string identifier){

            return true;
        }

        private ExecutionResult IsValidFunctionCall(){

            //Get parameter list occurences
            var start = StringUtils.GetOccurencesOf(code, VoidScriptDefinition.parameterListStart);
            var end = StringUtils.GetOccurencesOf(code, VoidScriptDefinition.parameterListEnd);
            if(start.Count == 0 || end.Count == 0)
                return ExecutionResult.NOT_A_FUNCTION; //No function call

            //Check if lists are closed
            if(start.Count != end.Count)
                return ExecutionResult.EXPECTING_PARAMETERLIST_IDENTIFIER; //Unmatched!

            // Pairs the i-th '(' with the i-th ')' in order of position, which finds a close
            // coming before its open but does not check nesting.
            for(int i = 0; i < start.Count; i++){
                if(end[i] < start[i])
                    return ExecutionResult.UNEXPECTED_PARAMETERLIST_END;
            }

            return ExecutionResult.GOOD;

        }
        
        //Returns ExecutionResult depending on correctness of the string
        private ExecutionResult IsValidStatement(){

            string[] operators = script.Operators();
            StringOccurenceDictionary stringOccurences = StringUtils.GetOccurencesOfAllDictionarized(this.code, operators);

            return IsValidAssignment(stringOccurences);
            
        }

        private ExecutionResult IsValidAssignment(StringOccurenceDictionary operatorOccurences){

            List<int> equals;

            int assignOperatorIndex = -1;
            if(operatorOccurences.TryGetValue(VoidScriptDefinition.assignOperator, out equals)){
                // The last '=' is taken as the split point.
                assignOperatorIndex = equals[equals.Count-1];

                //We only support one known form right now: a = ...
                //Valid, as one single assignOperator can be at end

                //Check if all other operators are prior to index of last assign operator
                foreach(var entry in operatorOccurences){
                    // Only the first occurrence of each other operator is checked, and "=+" style
                    // operators start before their '='.
                    if(entry.Key != VoidScriptDefinition.assignOperator+string.Empty && entry.Value[0] < assignOperatorIndex){
                        return ExecutionResult.INVALID_LEFT_SIDE_ASSIGNMENT;
                    }
                }
                
            }else{
                return ExecutionResult.NOT_AN_ASSIGNMENT;
            }

            return ExecuteAssignment(equals, assignOperatorIndex+1);

        }

        public enum ExecutionResult{

            GOOD,

            //Caused by errors in this class
            INVALID_STATEMENT,
            INVALID_LEFT_SIDE_ASSIGNMENT,
            EXPECTING_PARAMETERLIST_IDENTIFIER,
            UNEXPECTED_PARAMETERLIST_END,

            NOT_A_FUNCTION, NOT_AN_ASSIGNMENT //Compilation is good but function is not a proper form

        }

    }

}
