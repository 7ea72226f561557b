/*
 * Debug cheats for a running stage: ending it as a win, killing the player, and adding gold.
 * Requests arrive as static CheatManager events, subscribed in Start and removed in OnDestroy, or
 * as flags read once by a delayed check soon after Start. The stage and death cheats both go
 * through ExecuteCheatSafely, whose busy and done flags make later requests be ignored once one
 * has run. Each of those cheats walks a chain of fallbacks in order (calling a screen's Show,
 * jumping a timeline to its end, damaging the player, activating UI objects found by name) and
 * stops at the first that reports success. Several fallbacks set Time.timeScale to 0, and
 * OnDestroy puts back the scale captured in Awake if it is still 0.
 */
using UnityEngine;
using System.Collections;
using JalreTor;

/// <summary>
/// Controller per gestire i cheat "Salta al traguardo" e "Suicidio" 
/// in Monster Survivors utilizzando il CheatManager.
/// </summary>
public class GameCheatController : MonoBehaviour
{
    /// <summary>
    /// Gates only the informational Debug.Log calls; errors and warnings are logged whatever its
    /// value, and LogCurrentUIState does nothing when it is off.
    /// </summary>
    [Header("Debug")]
    [SerializeField] private bool debugMode = true;
    
    /// <summary>
    /// Set once a stage or death cheat action has run and never cleared, so both event handlers and
    /// the startup check refuse any later such cheat for the life of this component.
    /// </summary>
    private bool hasExecutedCheat = false;
    /// <summary>
    /// True from ExecuteCheatSafely until ExecuteCheatCoroutine's finally block, which covers the
    /// real-time wait after the action; a request arriving in that window is dropped by the
    /// callers' guard.
    /// </summary>
    private bool isExecutingCheat = false;
    /// <summary>
    /// Handle of the running ExecuteCheatCoroutine, kept so ExecuteCheatSafely and OnDestroy can
    /// stop it; the coroutines that the cheat actions start themselves are not tracked here.
    /// </summary>
    private Coroutine currentCheatCoroutine = null;
    /// <summary>
    /// Read in Awake, before Start subscribes to any cheat event, so it holds the scale from before
    /// any cheat could freeze the game; OnDestroy writes it back.
    /// </summary>
    private float originalTimeScale = 1f;
    
    void Awake()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Awake called");
        }
        
        originalTimeScale = Time.timeScale;
        
    }
    
    void Start()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Start called");
        }

        // Verifica se CheatManager exists
        if (CheatManager.Instance == null)
        {
            // A missing CheatManager is only logged: the events below are still subscribed, and
            // the delayed check repeats the null test before reading any flag.
            Debug.LogError("GameCheatController: CheatManager.Instance is NULL!");
        }
        else
        {
            Debug.Log($"GameCheatController: CheatManager found! ForceStageComplete={CheatManager.Instance.ForceStageComplete}, ForceSuicide={CheatManager.Instance.ForceSuicide}");
        }

        // Subscribe to cheat events
        CheatManager.OnForceStageComplete += HandleForceStageComplete;
        // The events are reached through the type, so they are static and outlive this object;
        // OnDestroy removes the same three handlers, otherwise a destroyed controller would still
        // be called. The delayed check started next covers flags already on when the stage starts,
        // since an event raised before this subscription is not received.
        CheatManager.OnForceSuicide += HandleForceSuicide;
        CheatManager.OnAddMoney += HandleAddMoney;
        
        // Start the initial check
        StartCoroutine(CheckCheatsAfterGameStart());
    }
    
    void OnDestroy()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: OnDestroy called");
        }
        
        // Stop all coroutines
        if (currentCheatCoroutine != null)
        {
            StopCoroutine(currentCheatCoroutine);
            currentCheatCoroutine = null;
        }
        
        // Ensure time scale is restored
        if (Time.timeScale == 0f)
        {
            // Only a scale of exactly 0, the value the cheats set, is reset; any other scale at
            // teardown is left alone. Example: Awake saw 1, a stage-complete cheat set 0, so
            // leaving the scene restores 1.
            Time.timeScale = originalTimeScale;
        }
        
        // Unsubscribe from events
        CheatManager.OnForceStageComplete -= HandleForceStageComplete;
        CheatManager.OnForceSuicide -= HandleForceSuicide;
        CheatManager.OnAddMoney -= HandleAddMoney;
    }

    /// <summary>
    /// Handler for adding money when the cheat button is pressed
    /// </summary>
    private void HandleAddMoney(int amount)
    {
        if (debugMode)
        {
            Debug.Log($"GameCheatController: HandleAddMoney called - Amount: {amount}");
        }
        
        // Runs for every OnAddMoney event with no once-only guard, so repeated presses each
        // deposit. The amount is passed to Deposit unchanged, then a save is requested so the
        // balance persists; any exception from either step is caught here and logged with its
        // stack trace instead of propagating to whatever raised the event.
        try
        {
            // Check if GameController.Gold is available
            if (GameController.Gold == null)
            {
                Debug.LogError("GameCheatController: GameController.Gold is NULL!");
                
                // Fallback: Try to access GameController.Gold directly
                if (GameController.Gold != null)
                {
                    GameController.Gold.Deposit(amount);
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Added {amount} to JalreTor.GameController.Gold. New balance: {GameController.Gold.Amount}");
                    }
                }
                else
                {
                    Debug.LogError("GameCheatController: JalreTor.GameController.Gold is also NULL!");
                }
            }
            else
            {
                // Add money using the Deposit method
                GameController.Gold.Deposit(amount);
                
                if (debugMode)
                {
                    Debug.Log($"GameCheatController: Added {amount} to GameController.Gold. New balance: {GameController.Gold.Amount}");
                }
            }
            
            // Save the game to persist the changes - try multiple approaches
            if (GameController.SaveManager != null)
            {
                // The save is attempted even when no deposit happened because Gold was null.
                GameController.SaveManager.Save(false);
                
                if (debugMode)
                {
                    Debug.Log("GameCheatController: Save triggered after money addition");
                }
            }
            else if (GameController.SaveManager != null)
            {
                GameController.SaveManager.Save(false);
                
                if (debugMode)
                {
                    Debug.Log("GameCheatController: Save triggered via JalreTor.GameController");
                }
            }
            else
            {
                Debug.LogError("GameCheatController: Both SaveManager references are NULL!");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error adding money: {e.Message}");
            Debug.LogError($"GameCheatController: Stack trace: {e.StackTrace}");
        }
    }
    
    /// <summary>
    /// Runs once from Start. It applies at most one cheat, with ForceStageComplete taking priority
    /// when both flags are set.
    /// </summary>
    private IEnumerator CheckCheatsAfterGameStart()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: CheckCheatsAfterGameStart started");
        }
        
        // WaitForSeconds counts scaled time, so while Time.timeScale is 0 this wait does not
        // finish and the flags are not read.
        yield return new WaitForSeconds(0.1f);
        
        // An event handler may have fired during the wait; sharing the same guard keeps the
        // flag-driven path from repeating that cheat.
        if (hasExecutedCheat || isExecutingCheat)
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: Cheat already executed or executing, skipping");
            }
            yield break;
        }
        
        if (CheatManager.Instance == null)
        {
            Debug.LogError("GameCheatController: CheatManager.Instance is NULL after wait!");
            yield break;
        }
        
        if (debugMode)
        {
            Debug.Log($"GameCheatController: Checking cheats - ForceStageComplete={CheatManager.Instance.ForceStageComplete}, ForceSuicide={CheatManager.Instance.ForceSuicide}");
        }
        
        // Check for active cheats and execute them
        if (CheatManager.Instance.ForceStageComplete)
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: Executing Force Stage Complete cheat");
            }
            ExecuteCheatSafely(() => ExecuteStageComplete());
        }
        else if (CheatManager.Instance.ForceSuicide)
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: Executing Force Suicide cheat");
            }
            ExecuteCheatSafely(() => ExecuteSuicide());
        }
        else
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: No cheats enabled");
            }
        }
    }
    
    private void HandleForceStageComplete()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: HandleForceStageComplete called");
        }
        
        if (hasExecutedCheat || isExecutingCheat)
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: Force stage complete already executed or executing");
            }
            return;
        }
        
        ExecuteCheatSafely(() => ExecuteStageComplete());
    }
    
    private void HandleForceSuicide()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: HandleForceSuicide called");
        }
        
        if (hasExecutedCheat || isExecutingCheat)
        {
            if (debugMode)
            {
                Debug.Log("GameCheatController: Force suicide already executed or executing");
            }
            return;
        }
        
        ExecuteCheatSafely(() => ExecuteSuicide());
    }
    
    /// <summary>
    /// Single entry for the stage and death cheats. Any tracked coroutine is stopped before the new
    /// one starts, and isExecutingCheat is raised here synchronously, so a second request in the
    /// same frame is already rejected by the callers' guard.
    /// </summary>
    private void ExecuteCheatSafely(System.Action cheatAction)
    {
        // Stop any existing coroutine
        if (currentCheatCoroutine != null)
        {
            StopCoroutine(currentCheatCoroutine);
            currentCheatCoroutine = null;
        }
        
        isExecutingCheat = true;
        currentCheatCoroutine = StartCoroutine(ExecuteCheatCoroutine(cheatAction));
    }
    
    /// <summary>
    /// The action only starts another coroutine (ForceStageCompleteCoroutine or
    /// ForceSuicideCoroutine) and returns at once, so hasExecutedCheat is set before that work has
    /// done anything, and the 0.5 s real-time wait runs alongside it. If the action throws,
    /// hasExecutedCheat stays false while the finally block still clears the busy flag and handle,
    /// so a later request can try again.
    /// </summary>
    private IEnumerator ExecuteCheatCoroutine(System.Action cheatAction)
    {
        try
        {
            // Execute the cheat action
            cheatAction();
            hasExecutedCheat = true;
            
            // Wait a bit to ensure the cheat completes
            yield return new WaitForSecondsRealtime(0.5f);
        }
        finally
        {
            isExecutingCheat = false;
            currentCheatCoroutine = null;
        }
    }
    
    /// <summary>
    /// Starts the staged attempt as its own coroutine so the waits between fallbacks can happen;
    /// ExecuteCheatCoroutine does not wait for it to end.
    /// </summary>
    private void ExecuteStageComplete()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: ExecuteStageComplete called");
        }
        
        // Guaranteed execution of complete stage
        StartCoroutine(ForceStageCompleteCoroutine());
    }
    
    private void ExecuteSuicide()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: ExecuteSuicide called");
        }
        
        StartCoroutine(ForceSuicideCoroutine());
    }
    
    /// <summary>
    /// Tries the win paths in order and stops at the first that returns true: a StageComplete
    /// component's Show or CanvasGroup, then jumping a playing timeline to its end, then activating
    /// a UI object matched by name. Waits use real time so they still elapse if an earlier step
    /// left the time scale at 0. Nothing is retried; a full failure only logs a warning.
    /// </summary>
    private IEnumerator ForceStageCompleteCoroutine()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: ForceStageCompleteCoroutine started");
        }
        
        // Wait a bit to ensure the game is ready
        yield return new WaitForSecondsRealtime(0.1f);
        
        if (debugMode)
        {
            Debug.Log("GameCheatController: Attempting to force stage complete");
            LogCurrentUIState();
        }
        
        bool completionSuccessful = false;
        
        // Method A: Try to find and trigger StageCompleteScreen directly
        completionSuccessful = TryShowStageCompleteScreenDirectly();
        
        // Method B: Try Timeline method
        if (!completionSuccessful)
        {
            yield return new WaitForSecondsRealtime(0.1f);
            completionSuccessful = TryCompleteStageViaTimelineSafely();
        }
        
        // Method C: Try to show Stage Complete Screen through UI lookup
        if (!completionSuccessful)
        {
            yield return new WaitForSecondsRealtime(0.1f);
            // Names are matched as substrings without case, canvas by canvas;
            // TryShowUIScreenSafely explains how canvas order outranks the order of this list.
            completionSuccessful = TryShowUIScreenSafely(new string[] { 
                "Stage Complete Screen", "StageCompleteScreen", "Victory", "Complete", "Win"
            });
        }
        
        if (!completionSuccessful)
        {
            Debug.LogWarning("GameCheatController: Failed to complete stage via all methods");
        }
    }
    
    /// <summary>
    /// Diagnostic dump that changes nothing. It lists objects under every active canvas, inactive
    /// children included, whose names contain one of four words, plus every active MonoBehaviour
    /// whose type name contains "complete".
    /// </summary>
    private void LogCurrentUIState()
    {
        if (!debugMode) return;
        
        Debug.Log("=== Current UI State ===");
        
        // Log all canvases
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach (Canvas canvas in canvases)
        {
            Debug.Log($"Canvas: {canvas.name} (Active: {canvas.gameObject.activeInHierarchy})");
            
            // Log all child objects that contain "complete", "screen", "win" or "victory" in name
            Transform[] children = canvas.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in children)
            {
                if (child.name.ToLower().Contains("complete") || 
                    child.name.ToLower().Contains("screen") || 
                    child.name.ToLower().Contains("win") ||
                    child.name.ToLower().Contains("victory"))
                {
                    CanvasGroup group = child.GetComponent<CanvasGroup>();
                    string groupInfo = group != null ? $" [CanvasGroup: alpha={group.alpha}, interactable={group.interactable}]" : "";
                    Debug.Log($"  - {child.name} (Active: {child.gameObject.activeInHierarchy}){groupInfo}");
                }
            }
        }
        
        // Log all MonoBehaviours that might be screens
        MonoBehaviour[] allComponents = FindObjectsOfType<MonoBehaviour>();
        System.Collections.Generic.List<MonoBehaviour> stageComponents = new System.Collections.Generic.List<MonoBehaviour>();
        
        foreach (MonoBehaviour comp in allComponents)
        {
            string typeName = comp.GetType().Name.ToLower();
            if (typeName.Contains("stagecomplete") || typeName.Contains("complete"))
            {
                stageComponents.Add(comp);
            }
        }
        
        Debug.Log($"Found {stageComponents.Count} Stage Complete related components:");
        foreach (MonoBehaviour comp in stageComponents)
        {
            Debug.Log($"  - {comp.GetType().Name} on {comp.gameObject.name}");
        }
        
        Debug.Log("=== End UI State ===");
    }
    
    /// <summary>
    /// Returns true as soon as one screen is shown. The first pass matches type names containing
    /// "StageComplete", which covers "StageCompleteScreen", and for each match prefers a public
    /// instance Show method, otherwise a CanvasGroup on the same object; a match with neither is
    /// passed over. The second pass needs the object name to equal "Stage Complete Screen" ignoring
    /// case. FindObjectsOfType without includeInactive returns only components on active objects,
    /// so neither pass reaches a screen whose object is inactive.
    /// </summary>
    private bool TryShowStageCompleteScreenDirectly()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to show StageCompleteScreen directly via script component");
        }
        
        try
        {
            // First, try to find StageCompleteScreen component specifically
            MonoBehaviour[] allMonoBehaviours = FindObjectsOfType<MonoBehaviour>();
            
            foreach (MonoBehaviour comp in allMonoBehaviours)
            {
                string typeName = comp.GetType().Name;
                if (typeName.Contains("StageCompleteScreen") || typeName.Contains("StageComplete"))
                {
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Found component: {typeName} on {comp.gameObject.name}");
                    }
                    
                    // Try to find and call a Show method
                    var showMethod = comp.GetType().GetMethod("Show", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    // Show is invoked with no arguments after freezing time, so a Show that takes
                    // parameters, or several Show overloads, make reflection throw; the outer
                    // catch then returns false and the name-based pass is skipped too.
                    if (showMethod != null)
                    {
                        if (debugMode)
                        {
                            Debug.Log("GameCheatController: Found Show() method, calling it");
                        }
                        
                        // Set timeScale first
                        SetTimeScaleSafely(0f);
                        
                        // Call Show method
                        showMethod.Invoke(comp, null);
                        
                        if (debugMode)
                        {
                            Debug.Log($"GameCheatController: StageCompleteScreen.Show() called successfully");
                        }
                        
                        return true;
                    }
                    else
                    {
                        if (debugMode)
                        {
                            Debug.Log($"GameCheatController: No Show() method found, trying Canvas Group approach");
                        }
                        
                        // Try to activate via Canvas Group
                        CanvasGroup group = comp.GetComponent<CanvasGroup>();
                        // Setting the group fully opaque, interactable and raycast-blocking is
                        // what displays a screen that is hidden through alpha rather than
                        // deactivation.
                        if (group != null)
                        {
                            comp.gameObject.SetActive(true);
                            group.alpha = 1f;
                            group.interactable = true;
                            group.blocksRaycasts = true;
                            SetTimeScaleSafely(0f);
                            
                            if (debugMode)
                            {
                                Debug.Log($"GameCheatController: Canvas Group configured for Stage Complete Screen");
                            }
                            
                            return true;
                        }
                    }
                }
            }
            
            // Fallback: Try to find by GameObject name
            foreach (MonoBehaviour comp in allMonoBehaviours)
            {
                // Unlike the type search this needs the exact name, so "Stage Complete Screen 2"
                // is not matched. Only this path hides other gameplay screens before the group is
                // configured.
                if (comp.gameObject.name.Equals("Stage Complete Screen", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Found Stage Complete Screen GameObject: {comp.gameObject.name}");
                    }
                    
                    // Activate the GameObject
                    comp.gameObject.SetActive(true);
                    
                    // Disable other screens
                    HideGameScreens();
                    
                    // Configure Canvas Group if present
                    CanvasGroup group = comp.GetComponent<CanvasGroup>();
                    if (group != null)
                    {
                        group.alpha = 1f;
                        group.interactable = true;
                        group.blocksRaycasts = true;
                    }
                    
                    // Set timeScale
                    SetTimeScaleSafely(0f);
                    
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Stage Complete Screen activated by GameObject name");
                    }
                    
                    return true;
                }
            }
            
            Debug.LogWarning("GameCheatController: Stage Complete Screen component not found");
        }
        catch (System.Exception e)
        {
            // Any exception abandons both passes; ForceStageCompleteCoroutine then moves on to the
            // timeline method.
            Debug.LogError($"GameCheatController: Error showing StageCompleteScreen directly: {e.Message}");
        }
        
        return false;
    }
    
    /// <summary>
    /// Hides gameplay overlays before the stage-complete screen is shown by name. For each canvas
    /// and each listed name only the first match of a depth-first walk is taken, so a second object
    /// matching the same name stays visible.
    /// </summary>
    private void HideGameScreens()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Hiding game screens");
        }
        
        try
        {
            // Find and hide Game Screen, Abilities Window, etc.
            Canvas[] canvases = FindObjectsOfType<Canvas>();
            
            // Entries are substring matches, so short ones such as "UI" match any object whose
            // name contains those letters, including the canvas itself, since the walk tests the
            // starting transform first.
            string[] screenNames = { 
                "Game Screen", "GameScreen", 
                "Gameplay Screen", "GameplayScreen",
                "Abilities Window", "AbilitiesWindow", 
                "Ability Window", "AbilityWindow", 
                "Chest Window", "ChestWindow", 
                "Upgrade Window", "UpgradeWindow",
                "HUD", "UI", "Interface"
            };
            
            foreach (Canvas canvas in canvases)
            {
                foreach (string screenName in screenNames)
                {
                    Transform screen = FindUIScreenRecursive(canvas.transform, screenName);
                    // 完了画面そのものも、それを含む親（キャンバスなど）も隠さない
                    if (screen != null && FindUIScreenRecursive(screen, "complete") == null)
                    {
                        // Try CanvasGroup first, then SetActive
                        CanvasGroup canvasGroup = screen.GetComponent<CanvasGroup>();
                        // A CanvasGroup is hidden through alpha and raycast blocking, leaving the
                        // object active; without one the object is deactivated, which also hides
                        // all of its children.
                        if (canvasGroup != null)
                        {
                            canvasGroup.alpha = 0f;
                            canvasGroup.interactable = false;
                            canvasGroup.blocksRaycasts = false;
                            
                            if (debugMode)
                            {
                                Debug.Log($"GameCheatController: Hidden screen via CanvasGroup: {screen.name}");
                            }
                        }
                        else
                        {
                            screen.gameObject.SetActive(false);
                            
                            if (debugMode)
                            {
                                Debug.Log($"GameCheatController: Hidden screen via SetActive: {screen.name}");
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error hiding game screens: {e.Message}");
        }
    }
    
    /// <summary>
    /// Tries death paths in order and stops at the first success: the failed screen's Show, then
    /// damage on the static player, then damage on a player found in the scene, then invoking the
    /// death callback, then activating a failure screen by name.
    /// </summary>
    private IEnumerator ForceSuicideCoroutine()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: ForceSuicideCoroutine started");
        }
        
        // Wait a bit to ensure the game is ready
        yield return new WaitForSecondsRealtime(0.1f);
        
        if (debugMode)
        {
            Debug.Log("GameCheatController: Attempting to force suicide");
        }
        
        bool suicideSuccessful = false;
        
        // Method A: Try to find and trigger StageFailedScreen directly
        suicideSuccessful = TryShowStageFailedScreenDirectly();
        
        // Method B: Try to kill player via Monster Survivors specific method
        if (!suicideSuccessful)
        {
            // The two damage paths report success whenever the call does not throw, whether or not
            // the player died, so the later paths run only when no player is found or the call
            // throws.
            suicideSuccessful = TryKillPlayerViaMonsterSurvivorsCorrect();
        }
        
        // Method C: Try to kill player via TakeDamage method
        if (!suicideSuccessful)
        {
            suicideSuccessful = TryKillPlayerViaTakeDamage();
        }
        
        // Method D: Try to trigger onPlayerDied event manually
        if (!suicideSuccessful)
        {
            yield return new WaitForSecondsRealtime(0.1f);
            suicideSuccessful = TryTriggerPlayerDiedEvent();
        }
        
        // Method E: Try to show Game Over Screen
        if (!suicideSuccessful)
        {
            yield return new WaitForSecondsRealtime(0.1f);
            suicideSuccessful = TryShowGameOverScreen();
        }
        
        if (!suicideSuccessful)
        {
            Debug.LogWarning("GameCheatController: Failed to kill player via all methods");
        }
    }
    
    /// <summary>
    /// FindObjectOfType returns only an active instance, so a failed screen kept on an inactive
    /// object is not found here and the chain moves on to damage.
    /// </summary>
    private bool TryShowStageFailedScreenDirectly()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to show StageFailedScreen directly");
        }
        
        try
        {
            // Find StageFailedScreen component specifically
            JalreTor.UI.StageFailedScreen stageFailedScreen = FindObjectOfType<JalreTor.UI.StageFailedScreen>();
            
            if (stageFailedScreen != null)
            {
                if (debugMode)
                {
                    Debug.Log("GameCheatController: Found StageFailedScreen component");
                }
                
                // Set timeScale first as expected by the Show method
                SetTimeScaleSafely(0f);
                
                // Call the Show method directly
                stageFailedScreen.Show();
                
                if (debugMode)
                {
                    Debug.Log("GameCheatController: StageFailedScreen.Show() called successfully");
                }
                
                return true;
            }
            else
            {
                Debug.LogWarning("GameCheatController: StageFailedScreen component not found");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error showing StageFailedScreen directly: {e.Message}");
        }
        
        return false;
    }
    
    /// <summary>
    /// Clears the private "invincible" field by reflection, when the player type has one, so the
    /// 9999 damage is not blocked, then schedules a real-time death check. Returns true once
    /// TakeDamage returns, before death is known; a null static player returns false so the
    /// scene-search method is tried next.
    /// </summary>
    private bool TryKillPlayerViaMonsterSurvivorsCorrect()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying Monster Survivors specific player kill (Correct Method)");
        }
        
        if (PlayerBehavior.Player == null)
        {
            Debug.LogError("GameCheatController: PlayerBehavior.Player is NULL!");
            return false;
        }
        
        try
        {
            var player = PlayerBehavior.Player;
            
            // Method 1: Try to access the invincible field and disable it
            var invincibleField = player.GetType().GetField("invincible", 
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            
            if (invincibleField != null)
            {
                bool originalInvincible = (bool)invincibleField.GetValue(player);
                invincibleField.SetValue(player, false);
                
                if (debugMode)
                {
                    Debug.Log("GameCheatController: Temporarily disabled invincibility");
                }
            }
            
            // Method 2: Call TakeDamage directly (public method)
            player.TakeDamage(9999f);
            
            if (debugMode)
            {
                Debug.Log("GameCheatController: TakeDamage(9999) called on PlayerBehavior.Player");
            }
            
            // Wait and check if player is actually dead
            StartCoroutine(CheckPlayerDeathAfterDelay());
            
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error in Monster Survivors correct player kill: {e.Message}");
        }
        
        return false;
    }
    
    /// <summary>
    /// Runs 0.3 s of real time after the damage call, so it still fires while the game is paused.
    /// It reads the private "healthbar" field and its public IsZero property; if either is missing
    /// nothing happens.
    /// </summary>
    private IEnumerator CheckPlayerDeathAfterDelay()
    {
        yield return new WaitForSecondsRealtime(0.3f);
        
        if (PlayerBehavior.Player != null)
        {
            // Check if player is still alive by checking healthbar
            var healthbarField = PlayerBehavior.Player.GetType().GetField("healthbar", 
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            
            if (healthbarField != null)
            {
                var healthbar = healthbarField.GetValue(PlayerBehavior.Player);
                var isZeroProperty = healthbar.GetType().GetProperty("IsZero");
                
                if (isZeroProperty != null)
                {
                    bool isZero = (bool)isZeroProperty.GetValue(healthbar);
                    
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Player healthbar IsZero = {isZero}");
                    }
                    
                    // Only a non-zero bar leads here. This fallback's result is not used:
                    // ForceSuicideCoroutine has already finished, since nothing after the damage
                    // step waits.
                    if (!isZero)
                    {
                        Debug.LogWarning("GameCheatController: Player still alive after TakeDamage, trying alternative methods");
                        
                        // Try showing stage failed screen directly as backup
                        TryShowStageFailedScreenDirectly();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Reads "onPlayerDied" as a UnityAction delegate, the form in which a field or plain C# event
    /// of that type is stored; a field of any other type, such as a UnityEvent, makes the cast
    /// yield null and the method return false. Invoking the delegate calls every subscriber
    /// directly, with time already frozen.
    /// </summary>
    private bool TryTriggerPlayerDiedEvent()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to trigger onPlayerDied event manually");
        }
        
        if (PlayerBehavior.Player == null)
        {
            Debug.LogError("GameCheatController: PlayerBehavior.Player is NULL!");
            return false;
        }
        
        try
        {
            var player = PlayerBehavior.Player;
            
            // Get the onPlayerDied event
            var eventField = player.GetType().GetField("onPlayerDied", 
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            
            if (eventField != null)
            {
                var eventDelegate = eventField.GetValue(player) as UnityEngine.Events.UnityAction;
                
                if (eventDelegate != null)
                {
                    // Set timeScale first
                    SetTimeScaleSafely(0f);
                    
                    // Invoke the event manually
                    eventDelegate.Invoke();
                    
                    if (debugMode)
                    {
                        Debug.Log("GameCheatController: onPlayerDied event triggered manually");
                    }
                    
                    return true;
                }
                else
                {
                    Debug.LogWarning("GameCheatController: onPlayerDied event is null or has no subscribers");
                }
            }
            else
            {
                Debug.LogWarning("GameCheatController: onPlayerDied field not found");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error triggering onPlayerDied event: {e.Message}");
        }
        
        return false;
    }
    
    /// <summary>
    /// Same damage approach as the static-player method, but the player comes from
    /// FindObjectOfType, so an active PlayerBehavior is reached even when the static reference is
    /// unset. It schedules no death check and returns true once TakeDamage returns.
    /// </summary>
    private bool TryKillPlayerViaTakeDamage()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to kill player via TakeDamage method");
        }
        
        var playerBehavior = FindObjectOfType<PlayerBehavior>();
        if (playerBehavior == null)
        {
            Debug.LogError("GameCheatController: PlayerBehavior not found!");
            return false;
        }
        
        try
        {
            // Remove invincibility first if it exists
            var invincibleField = playerBehavior.GetType().GetField("invincible", 
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            
            if (invincibleField != null)
            {
                invincibleField.SetValue(playerBehavior, false);
                if (debugMode)
                {
                    Debug.Log("GameCheatController: Disabled invincibility");
                }
            }
            
            // Call TakeDamage with massive damage
            playerBehavior.TakeDamage(9999f);
            
            if (debugMode)
            {
                Debug.Log("GameCheatController: TakeDamage(9999) called successfully");
            }
            
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error calling TakeDamage: {e.Message}");
        }
        
        return false;
    }
    
    /// <summary>
    /// Takes the first PlayableDirector that has an asset and is playing, sets its time 0.1 s
    /// before the end and evaluates it once, so its tracks are applied at that point in this frame.
    /// Example: a duration of 90 gives time 89.9; a duration under 0.1 is clamped to 0. Returns
    /// true after one director, false when none is playing or every attempt throws.
    /// </summary>
    private bool TryCompleteStageViaTimelineSafely()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to complete stage via Timeline (Safe Method)");
        }
        
        var playableDirectors = FindObjectsOfType<UnityEngine.Playables.PlayableDirector>();
        
        foreach (var director in playableDirectors)
        {
            // Time.timeScale is forced to 1 only around Evaluate and put back before returning, so
            // the caller sees the same scale as before.
            if (director.playableAsset != null && director.state == UnityEngine.Playables.PlayState.Playing)
            {
                try
                {
                    // Store original time scale
                    float originalScale = Time.timeScale;
                    
                    // Set safe time scale for timeline
                    Time.timeScale = 1f;
                    
                    // Progress to end safely
                    director.time = System.Math.Max(0d, director.duration - 0.1);
                    
                    // Evaluate the timeline at the new time
                    director.Evaluate();
                    
                    // Restore time scale
                    Time.timeScale = originalScale;
                    
                    if (debugMode)
                    {
                        Debug.Log($"GameCheatController: Timeline safely progressed: {director.name}");
                    }
                    return true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"GameCheatController: Error completing timeline {director.name}: {e.Message}");
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Tries the two failed-screen spellings first, over all canvases, and falls back to the
    /// broader words only if neither appears anywhere. Both lists go through substring matching, so
    /// "Failed" alone would also match the names in the first list.
    /// </summary>
    private bool TryShowGameOverScreen()
    {
        if (debugMode)
        {
            Debug.Log("GameCheatController: Trying to show Game Over Screen (Fallback)");
        }
        
        // For Monster Survivors, Game Over Screen is called "Stage Failed Screen"
        string[] gameOverScreenNames = { 
            "Stage Failed Screen", "StageFailedScreen"
        };
        
        string[] gameOverNames = { 
            "Game Over", "GameOver", "Failed", "Death"
        };
        
        // First try specific Stage Failed Screen names
        bool foundStageFailed = TryShowUIScreenSafely(gameOverScreenNames);
        
        if (!foundStageFailed)
        {
            // Then try various game over names
            return TryShowUIScreenSafely(gameOverNames);
        }
        
        return true;
    }
    
    /// <summary>
    /// Returns on the first object found. Canvases form the outer loop, so the first canvas holding
    /// any listed name wins over an earlier name on a later canvas: with names {"Victory", "Win"},
    /// canvas A containing "WinPanel" and canvas B containing "Victory", A's "WinPanel" is shown.
    /// FindObjectsOfType skips inactive canvases, but inactive children are still walked, so an
    /// inactive target is found and activated.
    /// </summary>
    private bool TryShowUIScreenSafely(string[] possibleNames)
    {
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        
        foreach (Canvas canvas in canvases)
        {
            foreach (string name in possibleNames)
            {
                Transform screen = FindUIScreenRecursive(canvas.transform, name);
                if (screen != null)
                {
                    try
                    {
                        // Deactivate other screens first
                        HideOtherScreens(canvas.transform, screen);
                        
                        // Activate target screen
                        screen.gameObject.SetActive(true);
                        
                        // Set timeScale safely
                        SetTimeScaleSafely(0f);
                        
                        if (debugMode)
                        {
                            Debug.Log($"GameCheatController: UI Screen activated safely: {screen.name}");
                        }
                        return true;
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError($"GameCheatController: Error showing UI screen {screen.name}: {e.Message}");
                    }
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Writes only when the value differs, so repeated calls with 0 log once. Callers use it with 0
    /// to stop scaled time while a result screen is up; OnDestroy is what brings the scale back.
    /// </summary>
    private void SetTimeScaleSafely(float newTimeScale)
    {
        try
        {
            if (Time.timeScale != newTimeScale)
            {
                Time.timeScale = newTimeScale;
                
                if (debugMode)
                {
                    Debug.Log($"GameCheatController: TimeScale safely set to {newTimeScale}");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"GameCheatController: Error setting TimeScale: {e.Message}");
        }
    }
    
    /// <summary>
    /// Deactivates at most one object per listed name inside the given canvas and never the target
    /// itself. Each lookup has its own try, so one failure does not stop the rest. Unlike
    /// HideGameScreens it ignores CanvasGroups.
    /// </summary>
    private void HideOtherScreens(Transform canvas, Transform targetScreen)
    {
        // Only hide obvious game screens, not UI elements
        string[] gameScreenNames = {
            "Game Screen", "GameScreen", "Abilities Window", "Chest Window"
        };
        
        foreach (string screenName in gameScreenNames)
        {
            try
            {
                Transform screen = FindUIScreenRecursive(canvas, screenName);
                if (screen != null && screen != targetScreen)
                {
                    screen.gameObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError($"GameCheatController: Error hiding screen {screenName}: {e.Message}");
            }
        }
    }
    
    /// <summary>
    /// Depth-first, parent before children, returning the first transform whose name contains
    /// screenName ignoring case. Example: searching "complete" from a canvas "Main" with children
    /// "HUD" and "Stage Complete Screen" returns the second child, unless a descendant of "HUD"
    /// matches first. Inactive objects are searched too, since childCount and GetChild include
    /// them.
    /// </summary>
    private Transform FindUIScreenRecursive(Transform parent, string screenName)
    {
        // Exact match first
        if (parent.name.Equals(screenName, System.StringComparison.OrdinalIgnoreCase))
        {
            return parent;
        }
        
        // Contains match
        if (parent.name.ToLower().Contains(screenName.ToLower()))
        {
            return parent;
        }
        
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform result = FindUIScreenRecursive(parent.GetChild(i), screenName);
            if (result != null)
            {
                return result;
            }
        }
        
        return null;
    }
}
