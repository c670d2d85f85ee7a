using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System;
using UnityEngine;
using System.Linq;

namespace VS.Scripting{
    public class VoidScript{

        protected string code;
        public string name;
        protected VoidScriptEvaluator evaluator;

        public VoidScript(string code){
            this.code = code;
            evaluator = new VoidScriptEvaluator(this);
        }

        public string Code{get{return code;}}
        public VoidScriptEvaluator Evaluator{get{ return evaluator;}}

        /// <summary>
        /// Wraps the code in the body of GeneratedScript.Run() and compiles it in memory; every
        /// call builds a new assembly.
        /// </summary>
        public CompiledScript Compile(string[] additionalUsings){

            DateTime time = DateTime.Now;

            //This could be done beforehand for optimization
            CSharpCodeProvider provider = new CSharpCodeProvider();
            CompilerParameters compilerParams = new CompilerParameters();

            //This caused a lot of stuttering
            var currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach(var loadedAssembly in currentAssemblies){
                // References every assembly loaded from a file right now so scripts can use game
                // types; dynamic and in-memory ones (such as earlier scripts) have no file.
                if(loadedAssembly.IsDynamic || string.IsNullOrEmpty(loadedAssembly.Location))
                    continue;
                compilerParams.ReferencedAssemblies.Add(loadedAssembly.Location);
            }

            //Library DLL
            compilerParams.CompilerOptions = "/t:library";

            //DLL is only kept in memory
            compilerParams.GenerateInMemory = true;

            //Build script code
            StringBuilder codeBuilder = new StringBuilder(string.Empty);
            codeBuilder.Append("using System;\n");
            codeBuilder.Append("using UnityEngine;\n\n");

            //Additional usings (namespaces)
            if(additionalUsings != null){
                foreach(string additionalUsing in additionalUsings){
                    codeBuilder.Append("using "+additionalUsing+";\n");
                }
            }

            codeBuilder.Append("\n");
            codeBuilder.Append("namespace VS {\nnamespace VoidScript {\n");

            //Provider
            codeBuilder.Append("public class GeneratedScript{\n");
            codeBuilder.Append("public object Run(){\n");

            codeBuilder.Append(code); //Code, appended after run command

            // Added on its own line after the user code so a script without its own return still
            // compiles, even one ending in a line comment; code that ends with its own return makes
            // this line unreachable.
            codeBuilder.Append("\nreturn null;");
            codeBuilder.Append("}\n}\n}\n}");

            //Compile; the actual compiling process is expensive!
            CompilerResults result = provider.CompileAssemblyFromSource(compilerParams, codeBuilder.ToString());

            //Compiling failed, throw with the first error
            if(result.Errors.HasErrors){
                // Warnings (such as the unreachable appended return) do not stop it; only the first
                // error is reported along with the whole generated source.
                throw new InvalidDataException(string.Format("Error ({0}) evaluating: {1}", result.Errors.Cast<CompilerError>().First(e => !e.IsWarning).ErrorText, codeBuilder.ToString()));
            }
            
            //Get assembly
            Assembly compiledAssembly = result.CompiledAssembly;

            //Create instance
            object instance = compiledAssembly.CreateInstance("VS.VoidScript.GeneratedScript");
            Type type = instance.GetType();

            //Create compiled script object
            var compiledScript = new CompiledScript();
            compiledScript.instance = instance;
            compiledScript.runMethod = type.GetMethod("Run");

            //Return
            int diff = (int)(DateTime.Now - time).TotalMilliseconds;
            Debug.Log("Compilation of "+name+" took "+diff+"ms");
            return compiledScript;

        }

        public static CompiledScript Compile(string code, string[] additionalUsings){
            return new VoidScript(code){name = "InternalScript"}.Compile(additionalUsings);
        }
        /// <summary>
        /// Returns null, without throwing, for a missing or empty file.
        /// </summary>
        public static CompiledScript CompileFile(string filePath, string[] additionalUsings){

            //VoidScript evaluates directly if file exists
            if(!File.Exists(filePath))
                return null;

            string code = File.ReadAllText(filePath);
            if(string.IsNullOrEmpty(code))
                return null;
            
            return new VoidScript(code){name = filePath}.Compile(additionalUsings);

        }

        //Wraps compile calls so they can be evaluated on system independent things even from inside the game
        public class CompiledScript{

            public MethodInfo runMethod;
            public object instance;

        }

        //Implements catching ErrorCodes in Evaluator
        public class ExecutionResult{

            public enum ErrorCode{

                NONE,

                //Input errors
                FILE_NOT_FOUND, FILE_EMPTY,

                //Runtime errors
                SCRIPT_EXCEPTION

            }
            public ErrorCode errorCode;

            //Used for logging
            protected string fileName;

            public ExecutionResult(ErrorCode error, VoidScriptEvaluator evaluator){
                this.errorCode = error;
                this.fileName = evaluator.Script.name;
            }
            public ExecutionResult(ErrorCode error, string fileName){
                this.errorCode = error;
                this.fileName = fileName;
            }

            public override string ToString () {
                return string.Format ("[ExecutionResult:"+fileName+"] "+errorCode.ToString());
            }

        }

    }

}
