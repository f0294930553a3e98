/*
 * Models one numbered hiding rule: a comparison or logical operation over two operands, whose
 * result is stored as 1 or 0. Each operand is a constant, a parameter or another hiding operation.
 * fromBrdFile parses a HIDINGS entry and registers the operation in the shared HidingOperations
 * list, leaving parameter operands unbound. finalCheck later binds those once parameters exist,
 * and evaluate computes the value. Each operation subscribes to its operands' modified events, so
 * a change in an operand re-evaluates it. A change in its own value raises its own event, passing
 * the update on to every operation that uses it.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    #region "Class HidingOperation"
    public class HidingOperation : IHidingOperand, ICloseable {
        #region "Attributes"
        private bool locClosing;
        /// <summary>
        /// The id texts keep each operand's description, for example 'P.SPEED', so finalCheck can
        /// resolve an operand that was left null during parsing.
        /// </summary>
        private string locOperand1Id;
        private IHidingOperand locOperand1;
        private string locOperand2Id;
        private IHidingOperand locOperand2;
        private HidingOperator locOperator;
        /// <summary>
        /// Number taken from the HIDING_n key. 0 marks the placeholder operation, which evaluate
        /// leaves untouched.
        /// </summary>
        private int locUniqueIndex;
        private double locValue;
        /// <summary>
        /// Update index of the last stack-based evaluate pass that reached this operation. It lets
        /// that pass skip operations it has already visited.
        /// </summary>
        private int locEvaluateIndex;
        #endregion

        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'HidingOperation' object already closed";
        #endregion

        #region "Constructor & close"
        /// <summary>
        /// Starts with operator And and no operands. The value is the given initial one until
        /// evaluate or setValue changes it.
        /// </summary>
        public HidingOperation(double initialValue) {
            locClosing = false;

            locOperand1Id = "";
            locOperand1 = null;
            locOperand2Id = "";
            locOperand2 = null;
            locOperator = HidingOperator.And;
            locUniqueIndex = 0;
            locValue = initialValue;
            locEvaluateIndex = 0;
        }

        /// <summary>
        /// Unsubscribes from both operands so they no longer call back into this closed object.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locOperand1Id = null;
            if (locOperand1 != null) {
                locOperand1.onHidingModifiedEventHandler -= onHidingModifiedEvent;
                locOperand1 = null;
            }
            locOperand2Id = null;
            if (locOperand2 != null) {
                locOperand2.onHidingModifiedEventHandler -= onHidingModifiedEvent;
                locOperand2 = null;
            }

            locValue = 0;
        }
        #endregion

        //---------------------------------------------------------------------
        // Interface IHidingOperand implementation
        //---------------------------------------------------------------------
        public double getValue() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            return locValue;
        }

        //---------------------------------------------------------------------
        // Interface IHidingOperand events
        //---------------------------------------------------------------------
        public event EventHandler onHidingModifiedEventHandler;

        #region "Read attributes"
        public int uniqueIndex {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locUniqueIndex;
            }
        }
        #endregion

        #region "Set values"
        /// <summary>
        /// Sets the value directly and notifies dependants only on an actual change, the same rule
        /// evaluate follows.
        /// </summary>
        public void setValue(double value) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // if the value did not change, do nothing
            if (locValue == value)
                return;

            // else set the value
            locValue = value;

            // and notify modification
            if (onHidingModifiedEventHandler != null)
                onHidingModifiedEventHandler(this, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Parses the HIDINGS entry for key into an operation. On any format error it adds a
        /// WrongKeyValue message and returns null. On success the operation is in operations,
        /// either newly added or an existing placeholder now filled in.
        /// </summary>
        public static HidingOperation fromBrdFile (string key, BrdFileManager brdFileManager, HidingOperations operations, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            // hidings are defined based on 'operations' that are previously analyzed (just exist here)
            if (operations == null) {
                Logger.LogError("operations is null");
                return null;
            }
            if(key == null) {
                Logger.LogError("Key is null");
                return null;
            }

            // The key is upper-cased first, so 'hiding_5' and 'HIDING_5' both match.
            key = key.ToUpper();
            if (!key.StartsWith("HIDING_")) {
                Logger.LogError("Key is not an HIDING");
                return null;
            }

            BrdFileEntry entry = brdFileManager.getEntry("HIDINGS", key, true, errorMessages, languages);
            if (entry == null)
                return null;

            #region error descripion
            // The message is built up front so every failure below adds the same text. Any
            // exception while formatting leaves it empty.
            string error = "";
            try {
                error = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "HIDINGS").Replace("%3", StringUtil.notNull(entry.value));
            } catch (Exception) {
            }
            #endregion

            int uniqueIndex = 0;
            // The part after the prefix must be an integer of at least 1. 'HIDING_007' gives 7,
            // while 'HIDING_0' and 'HIDING_X' are rejected.
            if (!int.TryParse(key.Substring("HIDING_".Length).Trim(), out uniqueIndex)) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            if (uniqueIndex < 1) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            // decode the hiding operation
            string encoded = entry.value;
            if (encoded == null) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            // The value must read 'operand operator operand' with single spaces, for example
            // 'P.SPEED >= 10'. Words after the third are ignored. An extra space produces an empty
            // part, which fails as operator or operand.
            string[] encodedSplit = encoded.Split(' ');
            if (encodedSplit.Length < 3) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            bool newWas = false;
            // An earlier 'H.n' reference may already have created this operation as a placeholder.
            // In that case it is filled in here rather than added again.
            HidingOperation hiding = operations.findByUniqueIndex(uniqueIndex);
            if (hiding == null) {
                // first inclusion
                newWas = true;
                hiding = new HidingOperation(0d);
                hiding.locUniqueIndex = uniqueIndex;
            }

            // Operators are compared upper-cased, so 'and' is accepted. An unknown operator fails
            // before any operand is parsed.
            switch (encodedSplit[1].Trim().ToUpper()) {
                case "==":
                    hiding.locOperator = HidingOperator.Equal;
                    break;
                case "!=":
                    hiding.locOperator = HidingOperator.Different;
                    break;
                case ">":
                    hiding.locOperator = HidingOperator.Greater;
                    break;
                case ">=":
                    hiding.locOperator = HidingOperator.GreaterOrEqual;
                    break;
                case "<":
                    hiding.locOperator = HidingOperator.Lower;
                    break;
                case "<=":
                    hiding.locOperator = HidingOperator.LowerOrEqual;
                    break;
                case "AND":
                    hiding.locOperator = HidingOperator.And;
                    break;
                case "OR":
                    hiding.locOperator = HidingOperator.Or;
                    break;
                case "XOR":
                    hiding.locOperator = HidingOperator.Xor;
                    break;
                default:
                    if (errorMessages != null)
                        errorMessages.Add(error);
                    return null;
            }
            // Parameters are passed as null, so P. operands are only recorded by id here and bound
            // later in finalCheck.
            if (!hiding.manageOperand(false, encodedSplit[0], ref hiding.locOperand1Id, ref hiding.locOperand1, null, operations)) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            if (!hiding.manageOperand(false, encodedSplit[2], ref hiding.locOperand2Id, ref hiding.locOperand2, null, operations)) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            // Only a new operation is added, because an existing one is already in the list.
            if (newWas) {
                operations.Add(hiding);
            }

            return hiding;
        }

        /// <summary>
        /// Resolves one operand text into operandId and operand, and subscribes this operation to
        /// that operand's event. 'H.n' finds operation n, or creates it, adds it to operations and
        /// leaves its value at 0. 'P.name' looks up the parameter by the whole upper-cased text.
        /// Any numeric text becomes a constant. When finalCheck is false, a missing parameter still
        /// returns true so parsing can continue; when it is true, it returns false.
        /// </summary>
        private bool manageOperand (bool finalCheck, string operandDescription, ref string operandId, ref IHidingOperand operand, Parameters parameters, HidingOperations operations) {
            if (operations == null) {
                Logger.LogError("operations is null");
                return false;
            }
            if (operandDescription == null) {
                Logger.LogError("'operandDescription' is null");
                return false;
            }

            operandDescription = operandDescription.Trim().ToUpper();
            if (operandDescription.StartsWith("H.")) {
                // 'H.' followed by a non-integer fails. In a list built by
                // HidingOperations.fromBrdFile, 'H.0' finds the placeholder, whose value stays 1
                // because evaluate leaves it untouched.
                if (int.TryParse(operandDescription.Substring(2).Trim(), out int uniqueIndex)) {
                    HidingOperation found = operations.findByUniqueIndex(uniqueIndex);
                    if (found == null) {
                        found = new HidingOperation(0);
                        operations.Add(found);
                        found.locUniqueIndex = uniqueIndex;
                    }
                    operandId = operandDescription;
                    operand = found;
                    operand.onHidingModifiedEventHandler += onHidingModifiedEvent;
                    return true;
                }

                return false;
            }

            if (operandDescription.StartsWith("P.")) {
                operandId = operandDescription;
                if (parameters != null) {
                    Parameter param = parameters[operandDescription];
                    if (param != null) {
                        operand = param;
                        operand.onHidingModifiedEventHandler += onHidingModifiedEvent;
                    } else {
                        if (finalCheck)
                            return false;
                    }
                } else {
                    if (finalCheck)
                        return false;
                }
                return true;
            }

            // Any other text must parse as a number, such as '10', or the operand is invalid.
            if (NumberUtil.TryParse(operandDescription, out double encoded)) {
                HidingConstant constant = new HidingConstant(encoded);
                operandId = operandDescription;
                operand = constant;
                operand.onHidingModifiedEventHandler += onHidingModifiedEvent;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Binds the operands that are still null after parsing, now that parameters exist;
        /// operands already set are left as they are. An operand that still cannot be resolved adds
        /// the CircularReference message for this operation's name. If operand 1 fails, operand 2
        /// is not checked.
        /// </summary>
        public void finalCheck(HidingOperations operations, Parameters parameters, ErrorUtil errorMessages, Languages languages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // operand1 can be a reference to a parameter, to another internal register or a constant value
            if ((locOperand1 == null) && !manageOperand(true, locOperand1Id, ref locOperand1Id, ref locOperand1, parameters, operations)) {
                if (errorMessages != null) {
                    string error = "Circular reference on item '%1'";
                    if (languages != null)
                        error = languages.getMessage("MessageBrd", "CircularReference");

                    try {
                        // The index is zero-padded to three digits: index 7 gives 'HIDING_007'.
                        error = error.Replace("%1", "HIDING_" + uniqueIndex.ToString("000"));
                    } catch (Exception) {
                    }
                    errorMessages.Add(error);
                }
                return;
            }


            if ((locOperand2 == null) && !manageOperand(true, locOperand2Id, ref locOperand2Id, ref locOperand2, parameters, operations)) {
                if (errorMessages != null) {
                    string error = "Circular reference on item '%1'";
                    if (languages != null)
                        error = languages.getMessage("MessageBrd", "CircularReference");

                    try {
                        error = error.Replace("%1", "HIDING_" + uniqueIndex.ToString("000"));
                    } catch (Exception) {
                    }
                    errorMessages.Add(error);
                }
                return;
            }
        }

        //---------------------------------------------------------------------
        // Evaluate operation
        //---------------------------------------------------------------------
        public bool evaluate(int evaluateIndex, Stack<HidingOperation> stack) {
            // Computes this operation's value from its operands, first re-evaluating any operand
            // that is itself an operation. It returns false only when it reaches an operation
            // already on the stack, and each caller up the chain then pops itself and returns
            // false too. A closed operation or the placeholder returns true without computing
            // anything.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            if (uniqueIndex == 0) {
                return true;
            }

            // With a stack, the operation records the pass index and pushes itself. Without one,
            // as on the event path, there is no visit tracking and operand operations are always
            // re-evaluated.
            if (stack != null) {
                if (stack.Contains(this)) {
                    // circular reference detected
                    return false;
                }

                // mark the evaluation index
                locEvaluateIndex = evaluateIndex;
                // and add to the stack
                stack.Push(this);
            }

            if (locOperand1 is HidingOperation) {
                var hiding = (HidingOperation)locOperand1;
                // Within one stack pass, an operand whose index already equals evaluateIndex has
                // been reached before and is not evaluated again.
                if ((stack == null) || (hiding.locEvaluateIndex != evaluateIndex)) {
                    if (!hiding.evaluate(evaluateIndex, stack)) {
                        // circular reference detected
                        if (stack != null)
                            stack.Pop();
                        return false;
                    }
                }
            }
            if (locOperand2 is HidingOperation) {
                var hiding = (HidingOperation)locOperand2;
                if ((stack == null) || (hiding.locEvaluateIndex != evaluateIndex)) {
                    if (!hiding.evaluate(evaluateIndex, stack)) {
                        // circular reference detected
                        if (stack != null)
                            stack.Pop();
                        return false;
                    }
                }
            }

            // The operation leaves the stack before computing its own value, so the stack holds
            // only the chain of operations whose operands are still being evaluated.
            if (stack != null)
                stack.Pop();

            // A missing operand counts as 0.
            double operand1 = 0;
            if (locOperand1 != null)
                operand1 = locOperand1.getValue();

            double operand2 = 0;
            if (locOperand2 != null)
                operand2 = locOperand2.getValue();

            double returnValue = 0;
            // Results are 1 or 0, and the logical operators treat any non-zero value as true. For
            // example, 3 >= 2 gives 1, 5 XOR 0 gives 1, and 5 AND 0 gives 0.
            switch (locOperator) {
                case HidingOperator.Equal:
                    returnValue = operand1 == operand2 ? 1 : 0;
                    break;
                case HidingOperator.Different:
                    returnValue = operand1 == operand2 ? 0 : 1;
                    break;
                case HidingOperator.Lower:
                    returnValue = operand1 < operand2 ? 1 : 0;
                    break;
                case HidingOperator.LowerOrEqual:
                    returnValue = operand1 <= operand2 ? 1 : 0;
                    break;
                case HidingOperator.Greater:
                    returnValue = operand1 > operand2 ? 1 : 0;
                    break;
                case HidingOperator.GreaterOrEqual:
                    returnValue = operand1 >= operand2 ? 1 : 0;
                    break;
                case HidingOperator.And:
                    returnValue = (operand1 == 0) || (operand2 == 0) ? 0 : 1;
                    break;
                case HidingOperator.Or:
                    returnValue = (operand1 == 0) && (operand2 == 0) ? 0 : 1;
                    break;
                case HidingOperator.Xor:
                    returnValue = ((operand1 != 0) && (operand2 == 0)) || ((operand1 == 0) && (operand2 != 0)) ? 1 : 0;
                    break;
                default:
                    returnValue = 0;
                    break;
            }

            if (locUniqueIndex == 7)
                Console.WriteLine("a");

            // Listeners hear only of a real change, so a re-evaluation that produces the same
            // value spreads no further.
            if (locValue != returnValue) {
                locValue = returnValue;
                if (onHidingModifiedEventHandler != null)
                    onHidingModifiedEventHandler(this, new EventArgs());
            }

            return true;
        }

        //---------------------------------------------------------------------
        // Event managers
        //---------------------------------------------------------------------
        private void onHidingModifiedEvent(object source, EventArgs e) {
            // Called when an operand changes. It re-evaluates with a fresh update index and no
            // stack, so operand operations are recomputed first, and any change in this value is
            // passed on through this operation's own event.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            evaluate(HidingOperations.getNextUpdateIndex(), null);
        }
    }
    #endregion
}
