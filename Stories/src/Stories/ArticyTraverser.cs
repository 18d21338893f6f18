/*
 * Loads a story book from exported JSON and walks its flow graph one node at a time, and serves as
 * the variable source for the equation solver that checks pin conditions and runs exit actions.
 * Init must run first, because chapter, jump and variable lookups all read bookData. StartChapter
 * or JumpTo enters a node through EnterNode, which collects the outgoing branches into
 * currentNodeBranches. The node then either advances by itself or waits until Continue,
 * ContinueBranch or Update picks a branch. FillProgressData separately walks a whole chapter to
 * record each node's predecessors and its distance to the chapter end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SharpJson;
using UnityEngine;
using GarraVel;
using GarraVel.Equations;

namespace Stories
{
    public class ArticyTraverser : MonoBehaviour, IVariableProvider
    {
        /// <summary>
        /// Raised with the changed variable whenever a book variable changes; Init forwards
        /// bookData's event to it.
        /// </summary>
        public Action<ArticyVariable> onVariableValueChanged;
        /// <summary>
        /// Raised when the flow reaches a chapter node, or when no branch is left to follow.
        /// </summary>
        public Action onChapterEnded;

        protected Dictionary<string, ArticyBookData> books = new Dictionary<string, ArticyBookData>();
        protected EquationSolver equationSolver;

        public ArticyBookData bookData { get; protected set; }

        protected string initialNodeId = null;
        public ArticyFlowObject currentNode { get; protected set; }
        /// <summary>
        /// Branches leaving currentNode, rebuilt on every EnterNode. Condition checks remove
        /// entries in place, so after a check the list holds only passing branches or the single
        /// fallback.
        /// </summary>
        protected List<ArticyFlowBranch> currentNodeBranches = new List<ArticyFlowBranch>();

        /// <summary>
        /// Set only by FillProgressData, and only after the chapter check passes.
        /// </summary>
        protected int currentChapter = 0;

        protected virtual void Awake()
        {
            // The solver resolves variable names through this instance's GetVariable.
            equationSolver = new EquationSolver(this);
        }

        protected virtual void OnDestroy()
        {
            // bookData is cleaned before it is dropped, and both delegates are cleared so this
            // component no longer holds its listeners.
            if(bookData != null)
                bookData.Clean();

            onVariableValueChanged = null;
            onChapterEnded = null;
            bookData = null;
            books = null;
            equationSolver = null;
            
            currentNode = null;
            currentNodeBranches = null;
            
            initialNodeId = null;
        }

        /// <summary>
        /// Builds bookData from exported JSON. If GlobalVariables holds several entries, the first
        /// one's namespace names bookData and every entry's variables are added to it.
        /// </summary>
        public virtual void Init(string bookJSON)
        {
            // Length counts characters, not bytes; for example 2,097,152 characters logs 2.
            float mb = bookJSON.Length / (1024f * 1024f);
            Debug.LogError("BOOK SIZE: " + mb);
            var mappings = JsonDecoder.DecodeText(bookJSON) as IDictionary;
            var globalVariablesNodes = mappings.TryGetDictionaryElement<IList>("GlobalVariables");
            var objectDefinitions = mappings.TryGetDictionaryElement<IList>("ObjectDefinitions");

            bookData = null;
            // Only the first GlobalVariables entry creates bookData and registers enums. An empty
            // list leaves bookData null, so the AddObjects call below then throws.
            foreach (IDictionary globalVariablesNode in globalVariablesNodes)
            {
                if (bookData == null)
                {
                    bookData = new ArticyBookData(globalVariablesNode.TryGetDictionaryElement<string>("Namespace"));
                    bookData.AddEnums(objectDefinitions);
                    // The lambda reads onVariableValueChanged when it fires, so handlers assigned
                    // after Init still receive changes.
                    bookData.onVariableValueChanged += (variable) => { onVariableValueChanged?.Invoke(variable); };
                }
                bookData.AddVariables(globalVariablesNode.TryGetDictionaryElement<IList>("Variables"));
            }

            var packages = mappings.TryGetDictionaryElement<IList>("Packages");

            // Objects are added only after all variables and enums exist.
            bookData.AddObjects(packages);
        }

        public void SetCurrentVariant(int chapter, string variant)
        {
            bookData.SetCurrentVariant(chapter, variant);
        }

        /// <summary>
        /// Runs two passes. A breadth-first walk from the current chapter fills each node's
        /// prevNodes and parents and collects the nodes that leave the chapter into endNodes. A
        /// backward walk from those end nodes then writes nodesUntilEnd. The check reads bookData's
        /// current chapter; the chapter argument is only logged and stored.
        /// </summary>
        public void FillProgressData(int chapter)
        {
            Debug.Log("START FILLING PROGRESS DATA");
            if (!ValidateCurrentChapter())
            {
                Debug.LogError("Chapter " + chapter + " not found!");
                return;
            }

            currentChapter = chapter;
            // Each queue item pairs a target id (o1) with the node the flow came from (o2). The
            // chapter itself starts with no predecessor.
            var queue = new List<Set<string, ArticyFlowObject>>();
            queue.Add(new Set<string, ArticyFlowObject>(bookData.GetCurrentChapter().id, null));
            ArticyFlowObject node = null;
            ArticyFlowObject from = null;
            var endNodes = new List<ArticyFlowObject>();

            bool anyConnectionFound = false;
            bool nextNodesFound = false;
            var excluded = new List<ArticyFlowObject>();
            
            while (queue.Count > 0)
            {
                nextNodesFound = false;
                var toNavigate = queue.PopFirst();
                node = bookData.objects[toNavigate.o1] as ArticyFlowObject;
                from = toNavigate.o2;

                // Reaching the chapter from a node nested inside it means from leaves the chapter,
                // so from is recorded as an end node.
                if (node is ArticyChapter && from != null && from.parents.Contains(node.technicalName))
                {
                    if (!endNodes.Contains(from))
                        endNodes.Add(from);
                }
                else if (from == null || !from.parents.Contains(node.technicalName))
                {
                    // This is an ordinary step into a node that does not contain from, so from is
                    // recorded as a predecessor once.
                    if (from != null && !node.prevNodes.Contains(from))
                        node.prevNodes.Add(from);

                    // A node is expanded only while it has at most one recorded predecessor. A
                    // second distinct arrival is recorded and stops here, so a merge point is not
                    // walked again.
                    if (node.prevNodes.Count > 1)
                        continue;

                    anyConnectionFound = false;
                    nextNodesFound = false;
                    // Input-pin connections lead into the node's children. Each child inherits the
                    // node's parents plus the node itself; for example, a child of D inside
                    // chapter C gets parents [C, D].
                    foreach (var inputPin in node.inputPins)
                    {
                        foreach (var connection in inputPin.connections)
                        {
                            anyConnectionFound = true;
                            nextNodesFound = true;
                            var nextNode = bookData.objects[connection.targetId] as ArticyFlowObject;
                            nextNode.parents.AddRange(node.parents);
                            nextNode.parents.Add(node.technicalName);
                            queue.Add(new Set<string, ArticyFlowObject>(connection.targetId, node));
                        }
                    }

                    // A node without children continues through its output pins. A successor keeps
                    // any parents list it already has, and otherwise takes this node's.
                    if (!anyConnectionFound)
                    {
                        foreach (var outputPin in node.outputPins)
                        {
                            foreach (var connection in outputPin.connections)
                            {
                                nextNodesFound = true;
                                var nextNode = bookData.objects[connection.targetId] as ArticyFlowObject;
                                if(nextNode.parents.Count == 0)
                                    nextNode.parents.AddRange(node.parents);
                                queue.Add(new Set<string, ArticyFlowObject>(connection.targetId, node));
                            }
                        }
                    }
                    else
                    {
                        excluded.Add(node);
                    }
                }
                else
                {
                    // Here node contains from, so the flow is leaving a container through the
                    // container's own output. Its successors are queued with the inner node as
                    // from, so they list that inner node, not the container, as predecessor.
                    nextNodesFound = false;
                    foreach (var outputPin in node.outputPins)
                    {
                        foreach (var connection in outputPin.connections)
                        {
                            nextNodesFound = true;
                            var nextNode = bookData.objects[connection.targetId] as ArticyFlowObject;
                            if (nextNode.parents.Count == 0)
                                nextNode.parents.AddRange(node.parents);
                            queue.Add(new Set<string, ArticyFlowObject>(connection.targetId, from));
                        }
                    }
                }
            }

            queue.Clear();

            // In this second pass o1 is the node and o2 its distance to the chapter end, with end
            // nodes at 1.
            var queue2 = new List<Set<ArticyFlowObject, int>>();

            foreach (var endNode in endNodes)
            {
                queue2.Add(new Set<ArticyFlowObject, int>(endNode, 1));
            }

            int count = 0;
            while (queue2.Count > 0)
            {
                var toNavigate = queue2.PopFirst();
                node = toNavigate.o1;
                count = toNavigate.o2;


                // nodesUntilEnd keeps the largest distance seen (0 means unset), and counts above
                // the object total stop cycles. For example, end node E gets 1 and its predecessor
                // P gets 2. If P also lies three steps before another end node, a later visit with
                // 4 raises P to 4 and requeues its predecessors.
                if ((node.nodesUntilEnd == 0 || node.nodesUntilEnd < count) && count <= bookData.objects.Count)
                {
                    node.nodesUntilEnd = count;
                    foreach (var prevNode in node.prevNodes)
                    {
                        queue2.Add(new Set<ArticyFlowObject, int>(prevNode, count + 1));
                    }
                }
            }
            Debug.Log("FINISHED FILLING PROGRESS DATA");
        }

        /// <summary>
        /// Enters the first node of bookData's current chapter; the chapter argument appears only
        /// in the error message.
        /// </summary>
        public void StartChapter(int chapter)
        {
            if (!ValidateCurrentChapter())
            {
                Debug.LogError("Chapter " + chapter + " not found!");
                return;
            }

            JumpTo(bookData.GetCurrentChapter().id);
        }

        public bool ValidateCurrentChapter()
        {
            return bookData.GetCurrentChapter() != null;
        }

        /// <summary>
        /// Only flow objects can be entered. Any other id just logs an error and leaves currentNode
        /// unchanged.
        /// </summary>
        public void JumpTo(string id)
        {
            if (bookData.objects.ContainsKey(id))
            {
                var node = bookData.objects[id];
                if (node is ArticyFlowObject)
                {
                    initialNodeId = id;
                    EnterNode(node as ArticyFlowObject, true);
                }
                else
                    Debug.LogError("Node " + id + " is not a flow node!");
            }
            else
            {
                Debug.LogError("Node " + id + " not found!");
            }
        }

        /// <summary>
        /// When enterSubnodes is false the node is re-entered from one of its children, so its
        /// input pins (its children) are skipped and only its output pins are offered.
        /// </summary>
        protected void EnterNode(ArticyFlowObject node, bool enterSubnodes)
        {
            // The node being left is reported before currentNode changes, and jump nodes passed
            // through are reported too.
            if (currentNode != null)
            {
                OnNodeExit(currentNode);
            }

            currentNode = node;
            currentNodeBranches.Clear();

            if (enterSubnodes)
            {
                // With enterSubnodes, the connections on input pins point into the node's children
                // and become the branches.
                foreach (var inputPin in currentNode.inputPins)
                {
                    if (inputPin.connections.Count > 0)
                        ProcessConnections(inputPin.connections, ref currentNodeBranches, null);
                }
            }
            // A jump node is never presented: traversal recurses into its target and returns, so
            // the target's entry handles branches and events.
            if (node is ArticyJumpTo)
            {
                var jumpToNode = node as ArticyJumpTo;
                var target = bookData.objects.TryGetDictionaryElement<ArticyFlowObject>(jumpToNode.targetId);
                if (target == null)
                {
                    Debug.LogError("Node " + jumpToNode.targetId + " not found!");
                }
                else if (target != null)
                {
                    EnterNode(target, enterSubnodes);
                    return;
                }
            }
            else if (currentNodeBranches.Count == 0)
            {
                // Output pins are used only when no child branch was found, so a container starts
                // at its first child before offering its exits.
                foreach (var outputPin in currentNode.outputPins)
                    ProcessConnections(outputPin.connections, ref currentNodeBranches, outputPin);
            }

            // If OnNodeEntered returns false, traversal stops here and waits for input. If it
            // returns true, traversal moves on at once along the first branch whose condition
            // holds.
            if (OnNodeEntered(currentNode, currentNodeBranches, !enterSubnodes))
            {
                // before doing evaluations, copy all the flow branches, so we can select from them
                var backup = new List<ArticyFlowBranch>(currentNodeBranches);

                // validate the conditions and delete the branches that wont be taken
                for (int i = currentNodeBranches.Count - 1; i >= 0; i--)
                {
                    // A branch with no input pin (a return to a parent) has no condition and is
                    // never removed. Walking backwards keeps RemoveAt from skipping entries.
                    if(currentNodeBranches[i].inputPin != null)
                        if (!equationSolver.ValidateCondition(currentNodeBranches[i].inputPin.condition))
                        {
                            currentNodeBranches.RemoveAt(i);
                        }
                }

                // if no branches left, use the first of the backup
                if (currentNodeBranches.Count > 0)
                    ContinueBranch(currentNodeBranches[0]);
                else if (backup.Count > 0)
                {
                    Debug.LogError("User do not pass any input condition, but there are available branches (probably caused by wrong setup in Articy. Selecting first available branch, to not prematurly end chapter.");
                    ContinueBranch(backup[0]);
                }
                else
                {
                    Debug.Log("Flow machine has reached an end");
                    onChapterEnded?.Invoke();
                }
            }
        }

        /// <summary>
        /// Turns each connection into a branch that pairs the leaving output pin (null for input
        /// pins) with the target's input pin and node. A missing target is skipped. A target
        /// without the named input pin is also skipped, unless it is currentNode's parent; that
        /// branch keeps a null input pin and later re-enters the parent without its children.
        /// </summary>
        protected void ProcessConnections(List<ArticyPinConnection> connections, ref List<ArticyFlowBranch> flowBranches, ArticyOutputPin output)
        {
            // one pin can have multiple connections
            foreach (var connection in connections)
            {
                var nextNode = bookData.objects.TryGetDictionaryElement<ArticyFlowObject>(connection.targetId);
                if (nextNode == null)
                {
                    Debug.LogError("Node " + connection.targetId + " not found!");
                    continue;
                }

                if (nextNode != null)
                {
                    ArticyInputPin inputPin = nextNode.GetInputPin(connection.targetPin);

                    if (inputPin == null && nextNode.id != currentNode.parent)
                    {
                        Debug.LogError("Node " + nextNode.id + " is missing input pin " + connection.targetPin);
                        continue;
                    }

                    flowBranches.Add(new ArticyFlowBranch(inputPin, output, nextNode));
                }
            }
        }

        /// <summary>
        /// Default console presentation. Simple dialogs are printed and halt the flow by returning
        /// false; every other node returns true, so EnterNode advances automatically. Overrides
        /// decide which nodes pause.
        /// </summary>
        public virtual bool OnNodeEntered(ArticyFlowObject node, List<ArticyFlowBranch> exits, bool enteredFromSubnode)
        {
            if (node is ArticySimpleDialog)
            {
                var dialog = node as ArticySimpleDialog;
                var speaker = bookData.GetCharacter(dialog.speakerId);
                Debug.Log((speaker == null ? string.Empty : speaker.characterName + ": ") + dialog.text);

                // A single exit waits for Space. Otherwise dialog-option exits are numbered from
                // 1, while Update maps keys 1 to 3 to branch indexes 0 to 2.
                if (exits.Count == 1)
                    Debug.Log("Press SPACE to Exit");
                else
                {
                    int currentIndex = 1;
                    foreach (var exit in exits)
                    {
                        if (exit.nextNode is ArticyDialogOption)
                            Debug.Log(currentIndex++ + ". " + (exit.nextNode as ArticyDialogOption).optionText);
                    }
                }

                return false;
            }

            return true;
        }

        protected virtual void OnNodeExit(ArticyFlowObject currentNode)
        {

        }

        /// <summary>
        /// Re-checks the conditions on currentNodeBranches, falls back to the first branch when all
        /// of them fail, and follows the first one left. With no branches at all it raises
        /// onChapterEnded.
        /// </summary>
        public void Continue()
        {
            if (currentNode == null)
            {
                Debug.LogError("No current node found!");
                return;
            }

            var backup = new List<ArticyFlowBranch>(currentNodeBranches);
            for (int i = currentNodeBranches.Count - 1; i >= 0; i--)
            {
                if (currentNodeBranches[i].inputPin != null)
                    if (!equationSolver.ValidateCondition(currentNodeBranches[i].inputPin.condition))
                    {
                        currentNodeBranches.RemoveAt(i);
                    }
            }

            if (currentNodeBranches.Count == 0)
            {
                if (backup.Count > 0)
                {
                    Debug.LogError("User do not pass any input condition, but there are available branches (probably caused by wrong setup in Articy. Selecting first available branch, to not prematurly end chapter.");
                    // The fallback is added to the now-empty list so that the shared call below
                    // takes it.
                    currentNodeBranches.Add(backup[0]);
                }
                else
                {
                    Debug.Log("Can't continue flow. Dead end already reached!");
                    onChapterEnded?.Invoke();
                    return;
                }
            }
            ContinueBranch(currentNodeBranches[0]);
        }

        /// <summary>
        /// Runs the leaving pin's actions before moving, so the next node's conditions see the
        /// updated variables. A chapter target ends the chapter instead of being entered. A null
        /// input pin marks a return to a parent, which is entered without its children.
        /// </summary>
        public void ContinueBranch(ArticyFlowBranch branch)
        {
            if (branch.outputPin != null)
                ApplyExitActions(branch.outputPin.actions);

            if (branch.nextNode is ArticyChapter)
            {
                Debug.Log("Chapter end reached!");
                onChapterEnded?.Invoke();
            }
            else
                EnterNode(branch.nextNode, branch.inputPin != null);
        }

        /// <summary>
        /// Space continues only when there is exactly one branch. Keys 1, 2 and 3 pick branches 0,
        /// 1 and 2, and an index past the branch count is ignored.
        /// </summary>
        public virtual void Update()
        {
            int selectedOption = -1;

            if (Input.GetKeyDown(KeyCode.Space) && currentNodeBranches.Count == 1)
                Continue();
            else if (Input.GetKeyDown(KeyCode.Alpha1))
                selectedOption = 0;
            else if (Input.GetKeyDown(KeyCode.Alpha2))
                selectedOption = 1;
            else if (Input.GetKeyDown(KeyCode.Alpha3))
                selectedOption = 2;


            if (selectedOption >= 0 && selectedOption < currentNodeBranches.Count)
                ContinueBranch(currentNodeBranches[selectedOption]);
        }

        /// <summary>
        /// Actions are ';'-separated equations. For example, "a = 1;b = true;" runs "a = 1" and "b
        /// = true" and skips the empty piece at the end.
        /// </summary>
        protected void ApplyExitActions(string actions)
        {
            if (string.IsNullOrEmpty(actions))
                return;

            var actionList = actions.Split(';');
            foreach (var action in actionList)
            {
                if (string.IsNullOrEmpty(action))
                    continue;

                equationSolver.CalculateEquation(action);
            }
        }

        /// <summary>
        /// Only the text after the last '.' is used, with spaces removed, so "Game.Has Key" looks
        /// up "HasKey". An unknown name gives null.
        /// </summary>
        private ArticyVariable GetArticyVariable(string name)
        {
            var parts = name.Split('.');
            var lastPartName = parts[parts.Length - 1].Replace(" ", string.Empty);
            if (bookData.variables.ContainsKey(lastPartName))
                return bookData.variables[lastPartName];
            else
                return null;
        }

        public IVariable GetVariable(string name)
        {
            return GetArticyVariable(name);
        }
    }
}
