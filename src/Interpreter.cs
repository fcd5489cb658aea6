/*
 * Compiles infix expression strings into postfix item lists and evaluates those lists against
 * variable dictionaries. Compile pulls tokens from ReadNextToken, which sorts characters with
 * ClassForCharacter, and reorders them with a shunting-yard pass that also counts function
 * arguments and checks that operators and operands balance; ParseNumericToken turns literals into
 * long or double. Evaluate walks the postfix items with a value stack, looking variables up in the
 * caller's dictionary before the shared global one, and calls each function or operator on the
 * values it pops. The function and operator registries, like the global context, are static and
 * shared by every compilation and evaluation, and Compile resolves names against them at compile
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MELROREN.Interpreter.Internal;

namespace MELROREN.Interpreter
{
    /// <summary>
    /// All state is static and filled by the static constructor, so built-ins exist before the
    /// first Compile call, and any later Register or Unregister call changes name resolution for
    /// every expression compiled afterwards.
    /// </summary>
    public static class Interpreter
    {
        /// <summary>
        /// Cursor over the expression text for one Compile call; ReadNextToken advances it and also
        /// reads characters behind the cursor to decide whether a '-' is a sign.
        /// </summary>
        private sealed class CompilationState
        {
            public string expression;
            /// <summary>
            /// The character array and its length are taken once so the tokenizer indexes an array
            /// instead of the string.
            /// </summary>
            public char[] characters;
            public int length;
            /// <summary>
            /// Index of the next unread character; it only moves forward, and once it reaches
            /// length ReadNextToken returns null.
            /// </summary>
            public int position;

            public CompilationState(string expression)
            {
                this.expression = expression;
                this.characters = expression.ToCharArray();
                this.length = characters.Length;
                this.position = 0;
            }
        }

        /// <summary>
        /// Outermost variable scope: Evaluate searches it last, so a caller context key with the
        /// same name hides it for that evaluation.
        /// </summary>
        private static Dictionary<string, object> _globalContext;
        /// <summary>
        /// Compile looks a token up here before the operators, so a registered function name can
        /// never be used as a variable name.
        /// </summary>
        private static Dictionary<string, Function> _functions;
        /// <summary>
        /// Keyed by the full operator text; the tokenizer reads operator characters greedily, so a
        /// name such as '&gt;=' is matched as one key.
        /// </summary>
        private static Dictionary<string, Operator> _operators;

        /// <summary>
        /// Seeds constants and built-ins through the same Register methods a caller uses, so
        /// built-in names pass the same character checks.
        /// </summary>
        static Interpreter()
        {
            _globalContext = new Dictionary<string, object>();
            _functions = new Dictionary<string, Function>();
            _operators = new Dictionary<string, Operator>();

            // Constants live in the global scope like any other variable, so a caller context
            // entry named PI overrides this value for one evaluation.
            _globalContext["E"] = Math.E;
            _globalContext["PI"] = Math.PI;
            _globalContext["TAU"] = 2.0 * Math.PI;

            // Built-in Functions
            RegisterFunction(new CondFunction());
            RegisterFunction(new NotFunction());
            RegisterFunction(new SqrtFunction());
            RegisterFunction(new AbsFunction());
            RegisterFunction(new SinFunction());
            RegisterFunction(new CosFunction());
            RegisterFunction(new TanFunction());
            RegisterFunction(new AsinFunction());
            RegisterFunction(new AcosFunction());
            RegisterFunction(new AtanFunction());
            RegisterFunction(new Atan2Function());
            RegisterFunction(new Deg2RadFunction());
            RegisterFunction(new Rad2DegFunction());
            RegisterFunction(new RoundFunction());
            RegisterFunction(new FloorFunction());
            RegisterFunction(new CeilFunction());
            RegisterFunction(new LogFunction());
            RegisterFunction(new Log10Function());
            RegisterFunction(new MaxFunction());
            RegisterFunction(new MinFunction());
            RegisterFunction(new IntFunction());
            RegisterFunction(new FloatFunction());
            RegisterFunction(new RandFunction());
            RegisterFunction(new RandIntFunction());

            // Built-in Operators
            RegisterOperator(new PlusOperator());
            RegisterOperator(new MinusOperator());
            RegisterOperator(new MultiplicationOperator());
            RegisterOperator(new DivisionOperator());
            RegisterOperator(new ModuloOperator());
            RegisterOperator(new PowerOperator());
            RegisterOperator(new EqualityOperator());
            RegisterOperator(new InequalityOperator());
            RegisterOperator(new GreaterThanOperator());
            RegisterOperator(new LessThanOperator());
            RegisterOperator(new GreaterThanOrEqualOperator());
            RegisterOperator(new LessThanOrEqualOperator());
            RegisterOperator(new PropertyOperator());
        }

        public static Dictionary<string, object> GlobalContext
        {
            // Returns the live dictionary, not a copy, so entries added through it become visible
            // to every later Evaluate call; values are normalized only when read.
            get { return _globalContext; }
        }

        /// <summary>
        /// Accepts only names the tokenizer can produce as one alphanumeric token: ASCII letters
        /// and digits with no leading digit, so 'log10' passes while '2x' or 'my_fn' throw. A name
        /// already registered is replaced by the new function.
        /// </summary>
        public static void RegisterFunction(Function function)
        {
            if (function == null)
                throw new ArgumentNullException("function");

            for (int i = 0; i < function.Name.Length; i++)
            {
                char c = function.Name[i];

                // A leading digit is rejected because ReadNextToken treats any token starting with
                // a digit as a numeric literal, so such a name could never be looked up.
                if (ClassForCharacter(c) != CharacterClass.AlphaNumeric ||
                    (i == 0 && c >= '0' && c <= '9'))
                {
                    throw new ArgumentException("Invalid function name: " + function.Name, "function");
                }
            }

            _functions[function.Name] = function;
        }

        /// <summary>
        /// Removes by name, so it drops whatever function is registered under that name even if it
        /// is a different instance; items already compiled keep the function object they captured.
        /// </summary>
        public static void UnregisterFunction(Function function)
        {
            if (function == null)
                throw new ArgumentNullException("function");

            _functions.Remove(function.Name);
        }

        /// <summary>
        /// Every character must be an operator-class character so that the greedy operator scan in
        /// ReadNextToken returns the whole name as one token; '&amp;&amp;' throws because '&amp;'
        /// is not in that class.
        /// </summary>
        public static void RegisterOperator(Operator op)
        {
            if (op == null)
                throw new ArgumentNullException("op");

            for (int i = 0; i < op.Name.Length; i++)
            {
                char c = op.Name[i];
                if (ClassForCharacter(c) != CharacterClass.Operator)
                    throw new ArgumentException("Invalid operator name: " + op.Name, "op");
            }

            _operators[op.Name] = op;
        }

        /// <summary>
        /// Removes by name, so it drops whatever operator is registered under that name; compiled
        /// expressions keep the operator object they captured.
        /// </summary>
        public static void UnregisterOperator(Operator op)
        {
            if (op == null)
                throw new ArgumentNullException("op");

            _operators.Remove(op.Name);
        }

        /// <summary>
        /// Converts infix text to a postfix item list. Operands go straight to the output;
        /// operators and functions wait on workingStack until precedence, a comma or a closing
        /// parenthesis releases them. argumentCountStack keeps one counter per open parenthesis so
        /// each function call learns how many arguments it received. Every error throws
        /// ExpressionCompilationException, and the final depth check ensures a successful result
        /// leaves exactly one value.
        /// </summary>
        public static CompiledExpression Compile(string expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            CompilationState compilationState = new CompilationState(expression);

            // Postfix output in evaluation order.
            List<ExpressionItem> outputItems = new List<ExpressionItem>();
            // Holds pending operators, functions waiting for their ')', and Nesting markers for
            // open parentheses.
            Stack<ExpressionItem> workingStack = new Stack<ExpressionItem>();
            // One entry per open parenthesis, pushed as 0 at '(' and popped at the matching ')'.
            // An entry only moves from 0 to 1 on the first operand of its level, so 'f(a + b)'
            // stays at 1 while commas add the further arguments.
            Stack<int> argumentCountStack = new Stack<int>();

            // Set after a token starting with '.' is pushed as an operator; the next token must
            // then be a plain name, which is emitted as a Property item instead of a variable
            // lookup.
            bool propertyNext = false;

            string token;
            while ((token = ReadNextToken(compilationState)) != null)
            {
                // ReadNextToken returns at least one character or null, so token[0] exists here.
                char firstCharacter = token[0];

                // Digits, or a '-' or '.' directly followed by a digit, mark a literal;
                // ReadNextToken yields '-5' as one token only when the minus does not follow an
                // operand, so 'a -5' still produces a binary minus.
                if ((firstCharacter >= '0' && firstCharacter <= '9') ||
                    ((firstCharacter == '-' || firstCharacter == '.') &&
                        (token.Length > 1 && token[1] >= '0' && token[1] <= '9')))
                {
                    // Number constant

                    outputItems.Add(new ExpressionItem(ExpressionItemType.Number, ParseNumericToken(token)));

                    // Increase the number of arguments for the current level
                    if (argumentCountStack.Count > 0 && argumentCountStack.Peek() == 0)
                        argumentCountStack.Push(argumentCountStack.Pop() + 1);
                }
                else if (firstCharacter == ',')
                {
                    // Separator between function arguments

                    while (workingStack.Count > 0 && workingStack.Peek().Type != ExpressionItemType.Nesting)
                    {
                        // A comma closes the current argument: each operator queued since the
                        // enclosing '(' goes to the output, while the Nesting marker stays for the
                        // rest of the call.
                        outputItems.Add(workingStack.Pop());
                    }

                    // No Nesting marker below means the comma sits outside any parentheses, as in
                    // '1, 2'.
                    if (workingStack.Count == 0)
                    {
                        throw new ExpressionCompilationException("Unexpected function argument separator");
                    }

                    // Increase the number of arguments for the current level

                    int argumentCount = argumentCountStack.Pop();

                    // The first comma turns the level's count into 2 and each further comma adds
                    // one. Trace for 'max(a, b, c)': '(' pushes 0, a makes it 1, the first comma
                    // 2, b leaves it alone, the second comma 3, and ')' pops 3. A count still at 0
                    // still becomes 2, since any comma implies two arguments.
                    if (argumentCount == 0)
                        argumentCount = 2;
                    else
                        argumentCount++;

                    argumentCountStack.Push(argumentCount);
                }
                else if (firstCharacter == '(')
                {
                    // Open parenthesis

                    workingStack.Push(ExpressionItem.Nesting);
                    // The marker shows where this group's operators start on workingStack; its
                    // counter starts at 0 so an empty call such as 'rand()' reports zero
                    // arguments.
                    argumentCountStack.Push(0);
                }
                else if (firstCharacter == ')')
                {
                    // Close parenthesis

                    while (workingStack.Count > 0 && workingStack.Peek().Type != ExpressionItemType.Nesting)
                    {
                        // Flush the operators of the last argument or grouped subexpression before
                        // removing the marker.
                        outputItems.Add(workingStack.Pop());
                    }

                    // Reached when ')' has no earlier matching '(', for example '1 + 2)'.
                    if (workingStack.Count == 0)
                    {
                        throw new ExpressionCompilationException("Unexpected right parenthesis");
                    }

                    // Pop opening parenthesis
                    workingStack.Pop();

                    // Get number of arguments passed to the function
                    int argumentCount = argumentCountStack.Pop();

                    // A function directly under the marker owns this parenthesis, because a
                    // function name is pushed just before its '(' token; otherwise the parenthesis
                    // only groups. Either way the whole group then counts as one operand of the
                    // enclosing level.
                    if (workingStack.Count > 0 && workingStack.Peek().Type == ExpressionItemType.Function)
                    {
                        Function function = (Function)workingStack.Pop().Value;

                        // The count is checked against the function's declared bounds during
                        // compilation, so Execute implementations can index their arguments
                        // directly; 'sqrt(1, 2)' fails here with a count of 2.
                        if (argumentCount < function.MinArgumentCount ||
                            argumentCount > function.MaxArgumentCount)
                        {
                            throw new ExpressionCompilationException("Invalid number of arguments (" + argumentCount + ") for function " + function.Name);
                        }

                        // The output item carries the actual count so Evaluate pops exactly that
                        // many values; variable-count functions such as max rely on it.
                        outputItems.Add(new ExpressionItem(ExpressionItemType.Function, function, argumentCount));
                    }
                    else
                    {
                        // Without a function on the top of the working stack the parenthesis only
                        // groups operations, so it can't hold more than one argument

                        if (argumentCount > 1)
                            throw new ExpressionCompilationException("Unexpected function argument separator");
                    }

                    // Increase the number of arguments for the current level
                    if (argumentCountStack.Count > 0 && argumentCountStack.Peek() == 0)
                        argumentCountStack.Push(argumentCountStack.Pop() + 1);
                }
                else
                {
                    // Try with a function

                    Function function;

                    // Names are tried as functions first; a match is only queued here, and its
                    // argument count is settled at the matching ')'.
                    if (_functions.TryGetValue(token, out function))
                    {
                        workingStack.Push(new ExpressionItem(ExpressionItemType.Function, function));
                    }
                    else
                    {
                        // Try with an operator

                        Operator @operator;

                        // Lookup uses the whole greedy token, so '<=' finds the two-character
                        // operator rather than '<' followed by '='.
                        if (_operators.TryGetValue(token, out @operator))
                        {
                            // Check if any operators should be popped from the stack
                            // and added to the output

                            while (workingStack.Count > 0 && workingStack.Peek().Type == ExpressionItemType.Operator)
                            {
                                Operator stackOperator = (Operator)workingStack.Peek().Value;

                                // A left-associative operator releases stacked operators of equal
                                // or higher precedence, a right-associative one only strictly
                                // higher ones. So 'a - b - c' emits a b - c -, while '2 ^ 3 ^ 2'
                                // keeps both '^' on the stack and evaluates as 2 ^ 9 = 512. A
                                // Function or Nesting item on top stops the loop.
                                if ((@operator.Associativity == OperatorAssociativity.Left &&
                                     @operator.Precedence <= stackOperator.Precedence) ||
                                    (@operator.Associativity == OperatorAssociativity.Right &&
                                     @operator.Precedence < stackOperator.Precedence))
                                {
                                    outputItems.Add(workingStack.Pop());
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // Store the operator on the stack
                            workingStack.Push(new ExpressionItem(ExpressionItemType.Operator, @operator, 2));

                            // Any operator whose text starts with '.' switches the parser into
                            // property mode for the next token.
                            if (firstCharacter == '.')
                                propertyNext = true;

                            // continue skips the propertyNext check at the end of the loop, which
                            // would otherwise reject the '.' token that has just set the flag.
                            continue;
                        }
                        else
                        {
                            // If the code reaches this point, the token is neither a number,
                            // a function, an operator or a function separator, so the token
                            // should be either a property name or a variable name

                            CharacterClass characterClass = ClassForCharacter(firstCharacter);

                            // Reached with an operator-class token that is not registered, such as
                            // '=>' or '--' from the greedy scan.
                            if (characterClass == CharacterClass.Operator)
                            {
                                throw new ExpressionCompilationException("Unknown operator: " + token);
                            }

                            // A name after '.' becomes a Property item holding the name string and
                            // leaves the argument counter alone; the left operand before '.'
                            // already made the level non-zero.
                            if (propertyNext)
                            {
                                outputItems.Add(new ExpressionItem(ExpressionItemType.Property, token));
                                propertyNext = false;
                            }
                            else
                            {
                                // Variables resolve only at evaluation time, so unknown names
                                // compile without error and fail later in Evaluate.
                                outputItems.Add(new ExpressionItem(ExpressionItemType.Variable, token));

                                // Increase the number of arguments for the current level
                                if (argumentCountStack.Count > 0 && argumentCountStack.Peek() == 0)
                                    argumentCountStack.Push(argumentCountStack.Pop() + 1);
                            }
                        }
                    }
                }

                // Still set here means the token after '.' was a number, parenthesis, comma or
                // function name, as in 'obj.(x)' or 'obj.sin(x)'.
                if (propertyNext)
                {
                    throw new ExpressionCompilationException("Expected a property name");
                }
            }

            // If only an error free expression was given to the parser, when the code gets to this point
            // the working stack will only contain operators (if any), and if any nesting
            // is found there's a mismatched parenthesis in the expression

            while (workingStack.Count > 0)
            {
                // With valid input only operators remain; they come off in stack order, last
                // pushed first. Anything else left means an unclosed parenthesis or a function
                // name never followed by its argument list.
                ExpressionItem item = workingStack.Pop();

                if (item.Type == ExpressionItemType.Operator)
                {
                    outputItems.Add(item);
                }
                else if (item.Type == ExpressionItemType.Nesting)
                {
                    throw new ExpressionCompilationException("Missing or mismatched parenthesis");
                }
                else if (item.Type == ExpressionItemType.Function)
                {
                    // For example 'sin 1', where sin was pushed but no ')' ever emitted it.
                    throw new ExpressionCompilationException("Invalid usage of function " + ((Function)item.Value).Name);
                }
                else
                {
                    throw new ExpressionCompilationException("Unepected expression item: " + item.Type.ToString());
                }
            }

            // Input made only of whitespace yields no tokens and therefore no items.
            if (outputItems.Count == 0)
            {
                throw new ExpressionCompilationException("Empty expression");
            }

            // Calculate resulting argument after evaluating expression to check if it leaves
            // the stack as expected

            int resultingArgumentCount = 0;

            // Simulates the evaluation stack depth without values: each operator or function
            // consumes its ArgumentCount and every item then adds one result. For '1 + 2' the
            // items 1 2 + give depths 1, 2, then 2 - 2 + 1 = 1; for '1 +' the '+' needs 2 at depth
            // 1 and throws.
            foreach (ExpressionItem item in outputItems)
            {
                if (item.Type == ExpressionItemType.Operator ||
                    item.Type == ExpressionItemType.Function)
                {
                    // Items reaching the output get explicit counts, function items at ')' and
                    // operators with 2, so this check guards that invariant.
                    if (item.ArgumentCount < 0)
                    {
                        throw new Exception("Found an operator or function with an unspecified number of arguments. This is a programming error.");
                    }
                    else if (item.ArgumentCount > resultingArgumentCount)
                    {
                        throw new ExpressionCompilationException("Mismatch between operators and operands");
                    }

                    resultingArgumentCount -= item.ArgumentCount;
                }

                // Runs for every item: operands, properties and call results each add one value.
                resultingArgumentCount++;
            }

            // More than one leftover value means operands with no operator between them, such as
            // '1 2' or 'max(1) 3'.
            if (resultingArgumentCount != 1)
            {
                throw new ExpressionCompilationException("Mismatch between operators and operands");
            }

            // Items are handed over in postfix order; Evaluate relies on that order and on the
            // counts verified above.
            return new CompiledExpression(expression, outputItems);
        }

        /// <summary>
        /// A long result is widened to double; a bool or any other result throws, so a comparison
        /// such as 'a &gt; b' can't be read through this method.
        /// </summary>
        public static double EvaluateDouble(CompiledExpression expression, params string[] context)
        {
            object result = Evaluate(expression, context);

            if (result is double)
            {
                return (double)result;
            }
            else if (result is long)
            {
                return (long)result;
            }
            else
            {
                throw new ExpressionEvaluationException("Evaluation result is not numeric");
            }
        }

        /// <summary>
        /// Same conversion as the key/value overload, for a caller-supplied dictionary whose values
        /// are normalized as they are read.
        /// </summary>
        public static double EvaluateDouble(CompiledExpression expression, Dictionary<string, object> context)
        {
            object result = Evaluate(expression, context);

            if (result is double)
            {
                return (double)result;
            }
            else if (result is long)
            {
                return (long)result;
            }
            else
            {
                throw new ExpressionEvaluationException("Evaluation result is not numeric");
            }
        }

        /// <summary>
        /// A double result is truncated toward zero by the cast, so 2.9 gives 2 and -2.9 gives -2;
        /// bool and other non-numeric results throw.
        /// </summary>
        public static long EvaluateLong(CompiledExpression expression, params string[] context)
        {
            object result = Evaluate(expression, context);

            if (result is double)
            {
                return (long)(double)result;
            }
            else if (result is long)
            {
                return (long)result;
            }
            else
            {
                throw new ExpressionEvaluationException("Evaluation result is not numeric");
            }
        }

        /// <summary>
        /// Dictionary variant of the truncating conversion above.
        /// </summary>
        public static long EvaluateLong(CompiledExpression expression, Dictionary<string, object> context)
        {
            object result = Evaluate(expression, context);

            if (result is double)
            {
                return (long)(double)result;
            }
            else if (result is long)
            {
                return (long)result;
            }
            else
            {
                throw new ExpressionEvaluationException("Evaluation result is not numeric");
            }
        }

        /// <summary>
        /// Builds a context from alternating key and value strings, so Evaluate(expr, "x", "3")
        /// maps x to the string "3". Values stay strings, and a later repeat of a key overwrites
        /// the earlier pair.
        /// </summary>
        public static object Evaluate(CompiledExpression expression, params string[] context)
        {
            // An odd count would leave the last key without a value, and the pair loop would read
            // past the array.
            if ((context.Length & 1) == 1)
                throw new ArgumentException("Expected an even number of arguments for context: key, value, key, value, etc...");

            Dictionary<string, object> contextDictionary = null;

            // With no pairs the dictionary stays null and only the global scope is searched.
            if (context.Length > 0)
            {
                contextDictionary = new Dictionary<string, object>();

                for (int i = 0; i < context.Length; i += 2)
                {
                    string key = context[i];
                    // A null key would make the dictionary indexer throw, so it is rejected here
                    // with its own message.
                    if (key == null)
                        throw new ArgumentException("Invalid context key: " + key);
                    contextDictionary[key] = context[i + 1];
                }
            }

            return Evaluate(expression, contextDictionary);
        }

        /// <summary>
        /// Runs the postfix items against a value stack: operands push, functions and operators pop
        /// their ArgumentCount values and push one result. The caller's dictionary may be null.
        /// Values on the stack can be long, double, bool, strings or arbitrary objects, and each
        /// function decides how to treat them.
        /// </summary>
        public static object Evaluate(CompiledExpression expression, Dictionary<string, object> context)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            // Scopes are ordered from outermost to innermost and searched backwards, so the
            // caller's dictionary hides a global entry of the same name; passing PI = 3 makes 'PI'
            // evaluate to 3 here while GlobalContext is unchanged.
            List<Dictionary<string, object>> contexts = new List<Dictionary<string, object>>();

            contexts.Add(_globalContext);
            if (context != null)
                contexts.Add(context);

            // Reused by every call within this evaluation and only ever grown; it starts with at
            // least 4 slots, so small calls never reallocate.
            object[] argumentBuffer = null;
            Stack<object> expressionStack = new Stack<object>();

            IList<ExpressionItem> expressionItems = expression.Items;
            foreach (ExpressionItem expressionItem in expressionItems)
            {
                switch (expressionItem.Type)
                {
                    case ExpressionItemType.Variable:
                        {
                            string variableName = (string)expressionItem.Value;
                            object variableValue = null;

                            // Stops at the first scope holding the key, innermost first.
                            for (int i = contexts.Count - 1; i >= 0; i--)
                            {
                                if (contexts[i].TryGetValue(variableName, out variableValue))
                                {
                                    break;
                                }
                            }

                            // A key mapped to null can't be told from a missing key and also
                            // reports 'Unknown variable'.
                            if (variableValue == null)
                                throw new ExpressionEvaluationException("Unknown variable: " + variableName);

                            // sbyte through ulong values become long and float or decimal become
                            // double, so arithmetic code meets fewer numeric types.
                            expressionStack.Push(NormalizeContextValue(variableValue));
                            break;
                        }
                    // A Property item pushes its name string, which the '.' operator then pops as
                    // its right operand.
                    case ExpressionItemType.Number:
                    case ExpressionItemType.Property:
                        {
                            expressionStack.Push(expressionItem.Value);
                            break;
                        }
                    case ExpressionItemType.Function:
                    case ExpressionItemType.Operator:
                        {
                            // First pop argument values from stack

                            int argumentCount = expressionItem.ArgumentCount;

                            // Growing to the exact count keeps the buffer at least as large as the
                            // biggest call seen so far.
                            if (argumentBuffer == null)
                            {
                                argumentBuffer = new object[Math.Max(4, argumentCount)];
                            }
                            else if (argumentBuffer.Length < argumentCount)
                            {
                                argumentBuffer = new object[argumentCount];
                            }

                            // Popping into the last slot first restores source order: for 'a - b',
                            // b goes to slot 1 and a to slot 0. Slots past argumentCount may still
                            // hold values from an earlier call, which is why argumentCount is
                            // passed alongside the buffer.
                            for (int i = argumentCount - 1; i >= 0; i--)
                            {
                                argumentBuffer[i] = expressionStack.Pop();
                            }

                            // Call funtion/operator and push result to stack
                            object result = ((Function)expressionItem.Value).Execute(argumentBuffer, argumentCount);
                            // The single result replaces the popped arguments; operator items go
                            // through the same Function cast and Execute path as functions.
                            expressionStack.Push(result);
                            break;
                        }
                    default:
                        {
                            throw new ExpressionEvaluationException("Unexpected ExpressionItemType: " + expressionItem.Type);
                        }
                }
            }

            // Repeats the stack-depth rule that Compile checks, now with real values.
            if (expressionStack.Count != 1)
                throw new ExpressionEvaluationException("Stack count not equal to 1 after evaluation");

            return expressionStack.Pop();
        }

        /// <summary>
        /// Returns the next token string, or null at end of input. Parentheses and commas are
        /// single-character tokens, runs of letters and digits form names, and runs of operator
        /// characters form operators; a digit, or a sign or point directly before a digit, starts a
        /// numeric literal that also takes in following letters, digits and points so suffixes
        /// reach ParseNumericToken.
        /// </summary>
        private static string ReadNextToken(CompilationState state)
        {
            int tokenStart = state.position;
            int tokenEnd;
            char firstCharacter = '\0';
            CharacterClass characterClass = CharacterClass.Invalid;

            // Skips whitespace while recording the value and class of the first non-blank
            // character, which select the branch below.
            while (tokenStart < state.length &&
                   (characterClass =
                      ClassForCharacter(firstCharacter = state.characters[tokenStart])) == CharacterClass.Whitespace)
            {
                tokenStart++;
            }

            // Only trailing whitespace remained.
            if (tokenStart >= state.length)
                return null;

            string result;

            if (characterClass == CharacterClass.Function)
            {
                // Characters '(', ')' and ',' are always parsed as single characters

                result = "" + firstCharacter;
                state.position = tokenStart + 1;
            }
            else if (characterClass == CharacterClass.AlphaNumeric ||
                     characterClass == CharacterClass.Operator)
            {
                // Token contains the character classes found here

                bool startsAsNumeric = false;

                // A '-' or '.' may be an operator or the start of a literal. The code looks back
                // past whitespace: a '-' right after a name, number or ')' stays binary minus,
                // otherwise a digit after it makes a signed literal. A '.' followed by a digit
                // always starts a literal such as '.5'.
                if (firstCharacter == '-' || firstCharacter == '.')
                {
                    int previous = tokenStart - 1;
                    while (previous >= 0 && ClassForCharacter(state.characters[previous]) == CharacterClass.Whitespace)
                        previous--;
                    bool followsOperand = previous >= 0 &&
                        (ClassForCharacter(state.characters[previous]) == CharacterClass.AlphaNumeric ||
                         state.characters[previous] == ')');

                    // Trace for 'x - -1': the first '-' follows 'x', so it stays an operator; the
                    // second follows '-', which is no operand, and '1' comes next, so '-1' becomes
                    // one literal.
                    if ((firstCharacter != '-' || !followsOperand) &&
                        tokenStart + 1 < state.length &&
                        state.characters[tokenStart + 1] >= '0' &&
                        state.characters[tokenStart + 1] <= '9')
                    {
                        // Skip the sign so the digit loop starts on the digit; startsAsNumeric
                        // records that the sign belongs in the result.
                        firstCharacter = state.characters[tokenStart + 1];
                        characterClass = CharacterClass.AlphaNumeric;
                        tokenStart++;
                        startsAsNumeric = true;
                    }
                }

                // Digit-led tokens extend over letters, digits and '.', so '2.5f', '1.2.3' and
                // '3abc' are each one token, checked later by ParseNumericToken; '-' and other
                // operator characters end them.
                if (firstCharacter >= '0' && firstCharacter <= '9')
                {
                    // Token starts with a number, parse it as a numeric constant

                    for (tokenEnd = tokenStart + 1;
                         tokenEnd < state.length && 
                            ((state.characters[tokenEnd] == '.' ||
                            ClassForCharacter(firstCharacter = state.characters[tokenEnd]) == CharacterClass.AlphaNumeric));
                         tokenEnd++)
                        ;

                    if (startsAsNumeric)
                    {
                        // tokenStart - 1 points back at the sign: for '-12' at offset 0,
                        // tokenStart is 1 and tokenEnd 3, and the length 3 - 1 + 1 = 3 yields
                        // '-12'.
                        result = new string(state.characters, tokenStart - 1, tokenEnd - tokenStart + 1);
                    }
                    else
                    {
                        result = new string(state.characters, tokenStart, tokenEnd - tokenStart);
                    }
                }
                else
                {
                    // Token doesn't start with a number, so instead parse it as a variable or operator
                    // Operator keys must be greedy to parse them correctly even if they're not space separated
                    // i.e. "((x - -1) * (y - -1))" should be properly parsed even though it's lacking spaces

                    for (tokenEnd = tokenStart + 1;
                         tokenEnd < state.length && ClassForCharacter(state.characters[tokenEnd]) == characterClass;
                         tokenEnd++)
                        ;

                    // Names and operators take the longest run of their own class, so 'abc1' is
                    // one name and '>=' one operator, and an operator run ends at any letter,
                    // digit, space or parenthesis.
                    result = new string(state.characters, tokenStart, tokenEnd - tokenStart);
                }

                // The next call starts its whitespace skip from the first character after this
                // token.
                state.position = tokenEnd;
            }
            else
            {
                // Any character outside the four classes, such as '_' or '&', stops compilation;
                // the reported position is the zero-based index into the text.
                throw new ExpressionCompilationException("Unexpected character '" + firstCharacter +
                                                         "' at position " + tokenStart);
            }

            return result;
        }

        /// <summary>
        /// Maps each character to the class that drives tokenizing and name validation. Only ASCII
        /// letters and digits count as alphanumeric, so accented letters and '_' are Invalid.
        /// </summary>
        private static CharacterClass ClassForCharacter(char c)
        {
            if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
            {
                return CharacterClass.Whitespace;
            }

            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
            {
                return CharacterClass.AlphaNumeric;
            }

            // This set bounds which operator names can be registered; '.' and '-' are included,
            // and ReadNextToken decides case by case whether they start a number.
            if (c == '<' || c == '>' ||
                c == '+' || c == '-' || c == '*' || c == '/' || c == '^' || c == '%' ||
                c == '.' || c == '=' || c == '!')
            {
                return CharacterClass.Operator;
            }

            // These characters structure calls: '(' opens, ',' separates and ')' closes an
            // argument list.
            if (c == '(' || c == ')' || c == ',')
            {
                return CharacterClass.Function;
            }

            return CharacterClass.Invalid;
        }

        private enum CharacterClass { Whitespace, AlphaNumeric, Operator, Function, Invalid };

        /// <summary>
        /// Returns a long for plain integers and a double when the token has a decimal point or an
        /// 'f'/'F' suffix. One scan allows '-' only at index 0 and at most one '.', and the first
        /// other character marks where the suffix starts. '42' gives long 42, '-3.5' double -3.5
        /// and '7f' double 7.0, while '1.2.3', '5x' and '1e5' throw.
        /// </summary>
        private static object ParseNumericToken(string token)
        {
            bool isFloat = false;
            int tokenStart = 0;
            int tokenEnd = token.Length;
            int decimalPointPosition = -1;

            for (int i = 0; i < token.Length; i++)
            {
                char c = token[i];

                if (c == '-')
                {
                    if (i > 0)
                        throw new ExpressionCompilationException("Invalid numeric token: " + token);

                    // Just a sign, no additional work needed
                }
                else if (c == '.')
                {
                    if (decimalPointPosition < 0)
                        decimalPointPosition = i;
                    else
                        throw new ExpressionCompilationException("Invalid numeric token: " + token);
                }
                else if (c >= '0' && c <= '9')
                {
                    // Digits are ok
                }
                else
                {
                    // Only the first non-numeric character sets the suffix start; later ones also
                    // land here but leave it unchanged.
                    if (tokenEnd > i)
                        tokenEnd = i;
                }
            }

            // Rejects a token with no numeric part before its suffix.
            if (tokenEnd <= tokenStart)
                throw new ExpressionCompilationException("Invalid numeric token: " + token);

            string suffix = null;

            if (tokenEnd < token.Length)
            {
                suffix = token.Substring(tokenEnd);

                // Exactly one 'f' or 'F' is accepted; 'ff' or 'f2' make the whole token invalid.
                if (suffix == "f" || suffix == "F")
                {
                    isFloat = true;
                }
                else
                {
                    throw new ExpressionCompilationException("Invalid numeric token: " + token);
                }
            }

            string numberWithoutSuffix = token.Substring(tokenStart, tokenEnd - tokenStart);

            // InvariantCulture keeps '.' as the decimal separator whatever the machine's locale;
            // an integer literal beyond the long range makes long.Parse throw OverflowException.
            if (decimalPointPosition >= 0 || isFloat)
                return double.Parse(numberWithoutSuffix, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            else
                return long.Parse(numberWithoutSuffix, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Widens context and property values: sbyte, byte, short, ushort, int, uint and ulong
        /// become long, and float and decimal become double. long, double, bool, strings and other
        /// objects pass through unchanged.
        /// </summary>
        private static object NormalizeContextValue(object value)
        {
            if (value is sbyte)
                return (long)(sbyte)value;
            else if (value is byte)
                return (long)(byte)value;
            else if (value is short)
                return (long)(short)value;
            else if (value is ushort)
                return (long)(ushort)value;
            else if (value is int)
                return (long)(int)value;
            else if (value is uint)
                return (long)(uint)value;
            else if (value is ulong)
                return (long)(ulong)value;
            else if (value is float)
                return (double)(float)value;
            else if (value is decimal)
                return (double)(decimal)value;
            else
                return value;
        }

        #region Built-in Function

        /// <summary>
        /// cond(test, a, b) returns a when AsBool(test) holds, else b. Postfix evaluation computes
        /// all arguments before the call, so both a and b are evaluated, including any error either
        /// one raises.
        /// </summary>
        private sealed class CondFunction : Function
        {
            public CondFunction()
                : base("cond", 3)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                return (AsBool(arguments[0])) ? arguments[1] : arguments[2];
            }
        };

        private sealed class NotFunction : Function
        {
            public NotFunction()
                : base("not", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                // Returns a bool, the negation of AsBool applied to the argument.
                return !(AsBool(arguments[0]));
            }
        };

        /// <summary>
        /// A true result from NormalizeNumericTypes means the arguments are read as double, false
        /// as long. A long argument converts implicitly to Math.Sqrt's double parameter, so both
        /// branches return a double and sqrt(9) yields 3.0; the trigonometric and logarithm
        /// functions below follow the same pattern.
        /// </summary>
        private sealed class SqrtFunction : Function
        {
            public SqrtFunction()
                : base("sqrt", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Sqrt((double)arguments[0]);
                else
                    return Math.Sqrt((long)arguments[0]);
            }
        };

        /// <summary>
        /// Math.Abs has a long overload, so abs keeps the integer type: abs(-4) is long 4 and
        /// abs(-4.5) is double 4.5. Math.Abs of long.MinValue throws OverflowException.
        /// </summary>
        private sealed class AbsFunction : Function
        {
            public AbsFunction()
                : base("abs", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Abs((double)arguments[0]);
                else
                    return Math.Abs((long)arguments[0]);
            }
        };

        /// <summary>
        /// Angles are in radians; sin(deg2rad(90)) is 1.0.
        /// </summary>
        private sealed class SinFunction : Function
        {
            public SinFunction()
                : base("sin", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Sin((double)arguments[0]);
                else
                    return Math.Sin((long)arguments[0]);
            }
        };

        private sealed class CosFunction : Function
        {
            public CosFunction()
                : base("cos", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {

                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Cos((double)arguments[0]);
                else
                    return Math.Cos((long)arguments[0]);
            }
        };

        private sealed class TanFunction : Function
        {
            public TanFunction()
                : base("tan", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Tan((double)arguments[0]);
                else
                    return Math.Tan((long)arguments[0]);
            }
        };

        /// <summary>
        /// Math.Asin returns NaN for inputs outside -1 to 1 instead of throwing, so asin(2)
        /// evaluates to NaN.
        /// </summary>
        private sealed class AsinFunction : Function
        {
            public AsinFunction()
                : base("asin", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Asin((double)arguments[0]);
                else
                    return Math.Asin((long)arguments[0]);
            }
        };

        private sealed class AcosFunction : Function
        {
            public AcosFunction()
                : base("acos", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Acos((double)arguments[0]);
                else
                    return Math.Acos((long)arguments[0]);
            }
        };

        private sealed class AtanFunction : Function
        {
            public AtanFunction()
                : base("atan", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Atan((double)arguments[0]);
                else
                    return Math.Atan((long)arguments[0]);
            }
        };

        /// <summary>
        /// Argument order follows Math.Atan2(y, x): the first argument is y, so atan2(1, 0) is π/2.
        /// </summary>
        private sealed class Atan2Function : Function
        {
            public Atan2Function()
                : base("atan2", 2)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Atan2((double)arguments[0], (double)arguments[1]);
                else
                    return Math.Atan2((long)arguments[0], (long)arguments[1]);
            }
        };

        /// <summary>
        /// Divides by 180 before multiplying by π, so 90 becomes 0.5 × π ≈ 1.5708; the result is
        /// always a double.
        /// </summary>
        private sealed class Deg2RadFunction : Function
        {
            public Deg2RadFunction()
                : base("deg2rad", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                double value;

                if (NormalizeNumericTypes(arguments, argumentCount))
                    value = (double)arguments[0];
                else
                    value = (long)arguments[0];

                return value / 180.0 * Math.PI;
            }
        };

        /// <summary>
        /// Inverse of deg2rad: π gives 180.0.
        /// </summary>
        private sealed class Rad2DegFunction : Function
        {
            public Rad2DegFunction()
                : base("rad2deg", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                double value;

                if (NormalizeNumericTypes(arguments, argumentCount))
                    value = (double)arguments[0];
                else
                    value = (long)arguments[0];

                return value / Math.PI * 180.0;
            }
        };

        /// <summary>
        /// Midpoints round away from zero, so round(2.5) is 3 and round(-2.5) is -3, where
        /// Math.Round's default midpoint rule would give 2 and -2. The result is a double even for
        /// a long argument.
        /// </summary>
        private sealed class RoundFunction : Function
        {
            public RoundFunction()
                : base("round", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Round((double)arguments[0], MidpointRounding.AwayFromZero);
                else
                    return Math.Round((double)(long)arguments[0], MidpointRounding.AwayFromZero);
            }
        };

        /// <summary>
        /// Returns a double in both branches, so floor(-1.5) is -2.0 and floor(7) is 7.0; int()
        /// turns the result into a long.
        /// </summary>
        private sealed class FloorFunction : Function
        {
            public FloorFunction()
                : base("floor", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Floor((double)arguments[0]);
                else
                    return Math.Floor((double)(long)arguments[0]);
            }
        };

        /// <summary>
        /// Returns a double in both branches, so ceil(1.2) is 2.0 and ceil(-1.5) is -1.0.
        /// </summary>
        private sealed class CeilFunction : Function
        {
            public CeilFunction()
                : base("ceil", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Ceiling((double)arguments[0]);
                else
                    return Math.Ceiling((double)(long)arguments[0]);
            }
        };

        /// <summary>
        /// With one argument this is the natural logarithm; any other count takes the second
        /// argument as the base, so log(8, 2) is 3.
        /// </summary>
        private sealed class LogFunction : Function
        {
            public LogFunction()
                : base("log", 1, 2)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                {
                    if (argumentCount == 1)
                        return Math.Log((double)arguments[0]);
                    else
                        return Math.Log((double)arguments[0], (double)arguments[1]);
                }
                else
                {
                    if (argumentCount == 1)
                        return Math.Log((long)arguments[0]);
                    else
                        return Math.Log((long)arguments[0], (long)arguments[1]);
                }
            }
        };

        private sealed class Log10Function : Function
        {
            public Log10Function()
                : base("log10", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Log10((double)arguments[0]);
                else
                    return Math.Log10((long)arguments[0]);
            }
        };

        /// <summary>
        /// Scans only the first argumentCount slots because the shared buffer may hold stale values
        /// beyond them; starting from the type's smallest value, max(3, 7, 2) steps 3, 7, 7 and
        /// returns 7.
        /// </summary>
        private sealed class MaxFunction : Function
        {
            public MaxFunction()
                : base("max", 1, int.MaxValue)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                {
                    double result = double.MinValue;

                    for (int i = 0; i < argumentCount; i++)
                    {
                        double value = (double)arguments[i];

                        if (value > result)
                            result = value;
                    }

                    return result;
                }
                else
                {
                    long result = long.MinValue;

                    for (int i = 0; i < argumentCount; i++)
                    {
                        long value = (long)arguments[i];

                        if (value > result)
                            result = value;
                    }

                    return result;
                }
            }
        };

        /// <summary>
        /// Mirror of max: starts from the type's largest value and keeps any smaller argument, so
        /// min(3, 7, 2) returns 2.
        /// </summary>
        private sealed class MinFunction : Function
        {
            public MinFunction()
                : base("min", 1, int.MaxValue)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                {
                    double result = double.MaxValue;

                    for (int i = 0; i < argumentCount; i++)
                    {
                        double value = (double)arguments[i];

                        if (value < result)
                            result = value;
                    }

                    return result;
                }
                else
                {
                    long result = long.MaxValue;

                    for (int i = 0; i < argumentCount; i++)
                    {
                        long value = (long)arguments[i];

                        if (value < result)
                            result = value;
                    }

                    return result;
                }
            }
        };
        
        private sealed class ClampFunction : Function
        {
            public ClampFunction()
                : base("clamp", 3)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                {
                    double value = (double)arguments[0];

                    if (value < (double)arguments[1])
                        return arguments[1];
                    else if (value > (double)arguments[2])
                        return arguments[2];
                    else
                        return arguments[0];                  
                }
                else
                {
                    long value = (long)arguments[0];

                    if (value < (long)arguments[1])
                        return arguments[1];
                    else if (value > (long)arguments[2])
                        return arguments[2];
                    else
                        return arguments[0];
                }
            }
        };

        /// <summary>
        /// The cast truncates toward zero: int(3.7) is 3 and int(-3.7) is -3.
        /// </summary>
        private sealed class IntFunction : Function
        {
            public IntFunction()
                : base("int", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (long)(double)arguments[0];
                else
                    return (long)arguments[0];
            }
        };

        /// <summary>
        /// Always returns a double, so float(3) is 3.0, which puts later arithmetic on the double
        /// branch of functions that follow the NormalizeNumericTypes pattern.
        /// </summary>
        private sealed class FloatFunction : Function
        {
            public FloatFunction()
                : base("float", 1)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0];
                else
                    return (double)(long)arguments[0];
            }
        };

        /// <summary>
        /// rand() gives a double in [0, 1); rand(min, max) scales that into [min, max), so a draw
        /// of 0.5 with rand(2, 5) gives 0.5 × 3 + 2 = 3.5. The registered instance keeps its Random
        /// across every evaluation.
        /// </summary>
        private sealed class RandFunction : Function
        {
            Random _random;

            public RandFunction()
                : base("rand", 0, 2)
            {
                _random = new Random();
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (argumentCount == 0)
                {
                    return _random.NextDouble();
                }
                else if (argumentCount == 2)
                {
                    double minValue, maxValue;

                    if (NormalizeNumericTypes(arguments, argumentCount))
                    {
                        minValue = (double)arguments[0];
                        maxValue = (double)arguments[1];
                    }
                    else
                    {
                        minValue = (long)arguments[0];
                        maxValue = (long)arguments[1];
                    }

                    // Equal bounds pass and return minValue.
                    if (maxValue < minValue)
                        throw new ExpressionEvaluationException("Maximum value for rand() function is smaller than minimum value.");

                    return _random.NextDouble() * (maxValue - minValue) + minValue;
                }
                else
                {
                    // Reached with one argument, as in rand(5).
                    throw new ExpressionEvaluationException("rand() function requires either 0 or 2 arguments.");
                }
            }
        };

        /// <summary>
        /// Random.Next excludes the upper bound, so randint(1, 6) returns 1 to 5 as a long; double
        /// bounds are truncated first, so randint(1.9, 4.2) draws from 1 to 3.
        /// </summary>
        private sealed class RandIntFunction : Function
        {
            Random _random;

            public RandIntFunction()
                : base("randint", 2)
            {
                _random = new Random();
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                int minValue, maxValue;

                if (NormalizeNumericTypes(arguments, argumentCount))
                {
                    minValue = (int)(double)arguments[0];
                    maxValue = (int)(double)arguments[1];
                }
                else
                {
                    minValue = (int)(long)arguments[0];
                    maxValue = (int)(long)arguments[1];
                }

                // Equal bounds pass, and Next then returns minValue.
                if (maxValue < minValue)
                    throw new ExpressionEvaluationException("Maximum value for randint() function is smaller than or equal to minimum value.");

                return (long)_random.Next(minValue, maxValue);
            }
        };

        #endregion Built-in Function

        #region Built-in Operators

        /// <summary>
        /// Two longs add as long, so 1 + 2 is long 3; when NormalizeNumericTypes returns true both
        /// operands are read as double instead.
        /// </summary>
        private sealed class PlusOperator : Operator
        {
            public PlusOperator()
                : base("+", 2, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] + (double)arguments[1];
                else
                    return (long)arguments[0] + (long)arguments[1];
            }
        };

        private sealed class MinusOperator : Operator
        {
            public MinusOperator()
                : base("-", 2, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] - (double)arguments[1];
                else
                    return (long)arguments[0] - (long)arguments[1];
            }
        };

        private sealed class MultiplicationOperator : Operator
        {
            public MultiplicationOperator()
                : base("*", 3, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] * (double)arguments[1];
                else
                    return (long)arguments[0] * (long)arguments[1];
            }
        };

        /// <summary>
        /// On the long path '/' is integer division truncating toward zero: 7 / 2 is 3 and -7 / 2
        /// is -3. A zero long divisor throws DivideByZeroException, while the double path yields
        /// infinity or NaN.
        /// </summary>
        private sealed class DivisionOperator : Operator
        {
            public DivisionOperator()
                : base("/", 3, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] / (double)arguments[1];
                else
                    return (long)arguments[0] / (long)arguments[1];
            }
        };

        /// <summary>
        /// Works on longs through AsLong whatever the operand types; the sign follows the left
        /// operand, so -7 % 3 is -1 and 7 % -3 is 1. A zero right operand throws
        /// DivideByZeroException.
        /// </summary>
        private sealed class ModuloOperator : Operator
        {
            public ModuloOperator()
                : base("%", 3, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                long left = AsLong(arguments[0]);
                long right = AsLong(arguments[1]);

                return left % right;
            }
        };

        /// <summary>
        /// The long path still computes with Math.Pow in double and truncates, so 2 ^ 10 is long
        /// 1024 and 2 ^ -1 becomes 0.5 truncated to 0.
        /// </summary>
        private sealed class PowerOperator : Operator
        {
            public PowerOperator()
                : base("^", 4, OperatorAssociativity.Right)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return Math.Pow((double)arguments[0], (double)arguments[1]);
                else
                    return (long)Math.Pow((long)arguments[0], (long)arguments[1]);
            }
        };

        /// <summary>
        /// A bool compares only with another bool, and a bool paired with any other type throws;
        /// other pairs compare after the same long-or-double choice as arithmetic. The result is a
        /// bool.
        /// </summary>
        private sealed class EqualityOperator : Operator
        {
            public EqualityOperator()
                : base("==", 1, OperatorAssociativity.Right)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (arguments[0] is bool)
                {
                    if (arguments[1] is bool)
                        return (bool)arguments[0] == (bool)arguments[1];
                    else
                        throw new ExpressionEvaluationException("Can't compare a bool with another type");
                }

                else if (arguments[1] is bool)
                {
                    throw new ExpressionEvaluationException("Can't compare a bool with another type");
                }

                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] == (double)arguments[1];
                else
                    return (long)arguments[0] == (long)arguments[1];
            }
        };

        private sealed class InequalityOperator : Operator
        {
            /// <summary>
            /// Reused for each '!=' so the equality rules live in one place.
            /// </summary>
            EqualityOperator _equalityOperator;

            public InequalityOperator()
                : base("!=", 1, OperatorAssociativity.Right)
            {
                _equalityOperator = new EqualityOperator();
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                // Negates the equality result, so '!=' shares the bool rules and exceptions of
                // '=='.
                return !(bool)_equalityOperator.Execute(arguments, argumentCount);
            }
        };

        private sealed class GreaterThanOperator : Operator
        {
            public GreaterThanOperator()
                : base(">", 1, OperatorAssociativity.Right)
            {
            }

            /// <summary>
            /// Returns a bool; the comparison operators below differ only in the relation they
            /// apply.
            /// </summary>
            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] > (double)arguments[1];
                else
                    return (long)arguments[0] > (long)arguments[1];
            }
        };

        private sealed class LessThanOperator : Operator
        {
            public LessThanOperator()
                : base("<", 1, OperatorAssociativity.Right)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] < (double)arguments[1];
                else
                    return (long)arguments[0] < (long)arguments[1];
            }
        };

        private sealed class GreaterThanOrEqualOperator : Operator
        {
            public GreaterThanOrEqualOperator()
                : base(">=", 1, OperatorAssociativity.Right)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] >= (double)arguments[1];
                else
                    return (long)arguments[0] >= (long)arguments[1];
            }
        };

        private sealed class LessThanOrEqualOperator : Operator
        {
            public LessThanOrEqualOperator()
                : base("<=", 1, OperatorAssociativity.Right)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                if (NormalizeNumericTypes(arguments, argumentCount))
                    return (double)arguments[0] <= (double)arguments[1];
                else
                    return (long)arguments[0] <= (long)arguments[1];
            }
        };

        /// <summary>
        /// The right operand is the name string pushed by a Property item. Reflection on the left
        /// operand's runtime type finds a public property with that exact name, and its value is
        /// normalized, so an int property reads as long.
        /// </summary>
        private sealed class PropertyOperator : Operator
        {
            public PropertyOperator()
                : base(".", 5, OperatorAssociativity.Left)
            {
            }

            public override object Execute(object[] arguments, int argumentCount)
            {
                object obj = arguments[0];
                string property = AsString(arguments[1]);

                Type type = obj.GetType();
                PropertyInfo propertyInfo = type.GetProperty(property);

                // An unknown name throws, with the object's ToString text in the message.
                if (propertyInfo == null)
                    throw new ExpressionEvaluationException("Property '" + property + "' does not exist on object " + obj);

                return NormalizeContextValue(propertyInfo.GetValue(obj, null));
            }
        };

        #endregion Built-in Operators
    }
}
