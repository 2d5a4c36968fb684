using StateMachineSystem;
using UnityEngine;
using System.Collections;


namespace StateMachineSystem
{
    /// <summary>
    /// Bird walk state - Simulates bird movement by bouncing between ground objects
    /// </summary>
    public class BirdWalkState : StateBase
    {
        /// <summary>
        /// Null when the config is not a BirdWalkStateSO; the per-frame movement reads it without a
        /// check.
        /// </summary>
        protected BirdWalkStateSO stateConfig;

        #region State Lifecycle
        public override StateType StateType => StateType.Walk;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            // Use as operator for safe cast from StateSO to BirdWalkStateSO
            stateConfig = config as BirdWalkStateSO;
        }
                
        /// <summary>
        /// Always stays in Walk; leaving happens through SetState(Stay) on arrival or through the
        /// fade-and-release exit.
        /// </summary>
        public override StateType GetNextState()
        {
            // Transition to appropriate state based on bird characteristics
            return StateType.Walk;
        }

        public override void Enter()
        {
            base.Enter();

            // Initialize bird walking state
            stateMachine.ResetAllAnimatorBools();
            // All bools are cleared first so only the walk animation is active on entry.
            stateMachine.SetAnimatorBool("Walk", true);
            flightTime = 0f;

            // Generate target position only if not exiting
            if (!isExitMode)
            {
                // In exit mode the target was already set by SetExitMode; generating one here
                // would overwrite it.
                GenerateRandomTargetPosition();
            }

            // The second wave runs at 0.5 to 1.5 times the main frequency, and the main wave
            // starts at a phase from 0 to 2π, so birds do not move in step.
            sCurveFactor = Random.Range(0.5f, 1.5f);
            sCurveOffset = Random.Range(0, Mathf.PI * 2);

            // Cache ground height
            groundHeight = GetGroundHeight();
            
        }

        public override void Exit()
        {
            base.Exit();

            // Clean up bird walking state
            stateMachine.SetAnimatorBool("Walk", false);

            // Reset exit mode
            isExitMode = false;
            isExiting = false;
        }

        public override void Update()
        {
            // The vertical step runs before the horizontal move, so MoveTowards starts from the
            // height-adjusted position in the same frame.
            base.Update();

            // Update time
            flightTime += Time.deltaTime;

            // Calculate flight path - S-curve
            CalculateFlightPath();

            // Handle movement and target check
            HandleMovementAndTargetCheck();
        }
       
        /// <summary>
        /// The waves set a vertical speed, not a height. With maxFlightHeight 1 and flightFrequency
        /// 2, both waves at their peak give yOffset 1.5, which at 60 fps raises y by about 1.5 ×
        /// (1/60) × 2 = 0.05 per frame.
        /// </summary>
        private void CalculateFlightPath()
        {
            // Calculate S-curve offset - two sine waves of different frequencies create S-curve
            float mainWave = Mathf.Sin(flightTime * stateConfig.flightFrequency + sCurveOffset) * stateConfig.maxFlightHeight;
            float secondaryWave = Mathf.Sin(flightTime * stateConfig.flightFrequency * sCurveFactor) * stateConfig.maxFlightHeight * 0.5f;
            float yOffset = mainWave + secondaryWave;

            // Calculate target height (min Y)
            float minY = groundHeight + stateConfig.goundHeight;

            // Update current position
            Vector3 currentPosition = stateMachine.transform.position;
            Vector3 newPosition = currentPosition;
            // The result is clamped to groundHeight + goundHeight, so the bird never drops below
            // that floor however the waves add up.
            float newY = currentPosition.y + yOffset * Time.deltaTime * stateConfig.flightFrequency;

            // Apply minimum height limit
            newPosition.y = Mathf.Max(newY, minY);
            stateMachine.transform.position = newPosition;
        }

        private void HandleMovementAndTargetCheck()
        {
            // Horizontal movement
            Vector3 currentPosition = stateMachine.transform.position;
            // The target is kept relative to the scene root and converted each frame, so it
            // follows the root if the root moves.
            Vector3 targetWorldPosition = LocalToWorld(targetPositionLocal);
            // MoveTowards also pulls y toward the target's y and never overshoots; the step is
            // moveSpeed × deltaTime.
            stateMachine.transform.position = Vector3.MoveTowards(
                currentPosition,
                targetWorldPosition,
                stateConfig.moveSpeed * Time.deltaTime
            );

            // Check if target position reached
            if (Vector3.Distance(currentPosition, targetWorldPosition) <= stateConfig.targetReachDistance)
            {
                // The check uses the position from before this frame's move and repeats every
                // frame while the bird is in range; HandleExit guards against repeats with
                // isExiting.
                if (isExitMode)
                {
                    // Handle exit logic
                    HandleExit();
                }
                else if (isEmptyStayPoint)
                {
                    // Empty stay point without collider - recalculate target position to continue walking
                    GenerateRandomTargetPosition();
                }
                else
                {
                    // Set collided object
                    stateMachine.SetCurrentCollidedObject(currentCollidedObject);

                    // Normal arrival at stay point
                    stateMachine.SetState(StateType.Stay);
                }
            }

            // Update flight direction
            flightDirection = targetWorldPosition.x - currentPosition.x;

            SpriteRenderer spriteRenderer = stateMachine.GetSpriteRenderer();
            // Flip sprite based on flight direction
            if (spriteRenderer != null)
            {
                // A zero difference leaves flipX as it was, so a bird right above its target keeps
                // its last facing.
                if (flightDirection > 0)
                {
                    spriteRenderer.flipX = false;
                }
                else if (flightDirection < 0)
                {
                    spriteRenderer.flipX = true;
                }
            }
        }
        #endregion

        #region State-Specific Methods
        /// <summary>
        /// Handle exit logic - fly to target then recycle
        /// </summary>
        private void HandleExit()
        {
            // Prevent multiple calls
            if (isExiting)
            {
                return;
            }

            // This is set before the fade starts, so later frames in range return early instead of
            // starting more coroutines.
            isExiting = true;

            // Fade out
            AnimalBase animal = stateMachine.Current;
            if (animal != null)
            {
                // The fade length matches the 1-second wait in RecycleAfterFade; change both
                // together so the release happens after the fade ends.
                animal.FadeOut(1.0f);
            }

            // Recycle after 1 second
            stateMachine.StartCoroutine(RecycleAfterFade());
        }
        /// <summary>
        /// This runs on the state machine's MonoBehaviour, so it stops if that GameObject is
        /// deactivated or destroyed before the second passes.
        /// </summary>
        private IEnumerator RecycleAfterFade()
        {
            yield return new WaitForSeconds(1.0f);

            // Recycle
            AnimalBase animal = stateMachine.Current;
            // Current is read again after the wait, so whatever animal it holds then is released.
            if (animal != null)
            {
                var animalManager = MonoSingleton<AnimalManager>.Instance;
                animalManager.ReleaseAnimalDirectly(animal);
            }
        }

        /// <summary>
        /// Set exit mode
        /// </summary>
        public void SetExitMode(Vector3 exitTargetPosition)
        {
            // Exit() clears this flag, so it must be set again if the state is left before the
            // exit target is reached.
            isExitMode = true;
            // 将外部传入的世界坐标转换为局部坐标
            targetPositionLocal = WorldToLocal(exitTargetPosition);
        }

        /// <summary>
        /// Generate random target position
        /// </summary>
        private void GenerateRandomTargetPosition()
        {
            var animal = stateMachine.Current;
            // Without an animal or a target manager, the previous target and isEmptyStayPoint are
            // left unchanged.
            if (animal != null && MonoSingleton<AnimalTargetManager>.HasInstance)
            {
                // 从管理类获取统一的目标点（世界坐标）
                Vector3 worldPosition = MonoSingleton<AnimalTargetManager>.Instance.
                    GetRandomTargetPosition(animal.animalType, out bool isEmpty);
                // An empty point has no object to land on; arriving there picks a new target
                // instead of switching to Stay.
                isEmptyStayPoint = isEmpty; 
                // 将世界坐标转换为局部坐标并存储
                targetPositionLocal = WorldToLocal(worldPosition);

            }
        }
        private void UseConfiguredRange()
        {
            // 如果没有配置统一目标点，使用配置系统的范围随机
            Vector2 xRange = MonoSingleton<AnimalManager>.Instance.GetGroundXRange();
            float randomX = Random.Range(xRange.x, xRange.y);


            Vector3 worldPosition = new Vector3(randomX, stateMachine.transform.position.y, stateMachine.transform.position.z);

            // 将世界坐标转换为局部坐标
            targetPositionLocal = WorldToLocal(worldPosition);
        }

        /// <summary>
        /// Handle collision with target object
        /// </summary>
        public void OnTriggerEnter2D(Collider2D collider)
        {
            // Ignore collision with self
            if (collider.gameObject == stateMachine.gameObject)
            {
                return;
            }


            // Ignore Ignored Layer collider objects
            if (collider.CompareTag("AnimalIgnoreCollider"))
            {
                return;
            }

            // Ignore GroundLayer collider objects
            if (collider.gameObject.layer == LayerManager.GroundLayer)
            {
                return;
            }


            // Only objects with a DragObjectController count as landing spots; self, tagged and
            // ground colliders are filtered out first.
            DragObjectController objectController = collider.GetComponent<DragObjectController>();
            if (objectController == null)
            {
                return; // 如果碰撞物体没有DragObjectController组件，忽略碰撞
            }
            // Save collided object
            currentCollidedObject = collider.gameObject;

            // Set animal's IsInObject property to true
            if (stateMachine.Current != null)
            {
                stateMachine.Current.IsInObject = true;
            }

            // Initialize last stay check time
            lastStayCheckTime = Time.time;

        }

        /// <summary>
        /// Handle collision end - Called when collider exits trigger
        /// </summary>
        public void OnTriggerExit2D(Collider2D collision)
        {
            // Only leaving the landing object OnTriggerEnter2D saved counts; the triggers it ignores
            // (mushrooms, coins, the ground, other animals) leave IsInObject as it is.
            if (collision.gameObject != currentCollidedObject)
            {
                return;
            }
            // Once left, it is no longer the object a later arrival hands to the state machine.
            currentCollidedObject = null;

            // Reset animal's IsInObject property
            if (stateMachine.Current != null)
            {
                stateMachine.Current.IsInObject = false;
            }
        }
        /// <summary>
        /// Get ground height
        /// </summary>
        private float GetGroundHeight()
        {

            // 从AnimalManager获取平台高度配置
            AnimalManager animalManager = MonoSingleton<AnimalManager>.Instance;
            return animalManager.GetGroundHeight();
        }

        /// <summary>
        /// Common method: Generate a new target position
        /// </summary>
        public void GenerateNewTarget()
        {
            GenerateRandomTargetPosition();
        }

        /// <summary>
        /// Common method: Toggle flight direction
        /// </summary>
        public void ToggleFlightDirection()
        {
            // Try to generate a new target position in different direction
            for (int i = 0; i < 5; i++)  // Try up to 5 times
            {
                GenerateRandomTargetPosition();
                // 需要将局部坐标转换为世界坐标进行比较
                Vector3 worldTarget = LocalToWorld(targetPositionLocal);
                float newDirection = worldTarget.x - stateMachine.transform.position.x;
                // The loop stops once the new direction is opposite or zero; after five tries the
                // last target is kept even if it points the same way. flightDirection comes from
                // the last frame.
                if (!(flightDirection * newDirection > 0))break;
            }
        }
        #endregion

        #region Helper Methods
        private Transform GetSceneRoot()
        {
            if (MonoSingleton<AnimalManager>.Instance != null && MonoSingleton<AnimalManager>.Instance.SceneRoot != null)
            {
                return MonoSingleton<AnimalManager>.Instance.SceneRoot;
            }
            // Without a scene root, local and world coordinates are treated as the same.
            return null;
        }
        private Vector3 WorldToLocal(Vector3 worldPos)
        {
            Transform sceneRoot = GetSceneRoot();
            if (sceneRoot != null)
            {
                return sceneRoot.InverseTransformPoint(worldPos);
            }
            return worldPos;
        }

        private Vector3 LocalToWorld(Vector3 localPos)
        {
            Transform sceneRoot = GetSceneRoot();
            if (sceneRoot != null)
            {
                return sceneRoot.TransformPoint(localPos);
            }
            return localPos;
        }
        #endregion

        #region Private Fields
        // Flight attributes
        private Vector3 targetPositionLocal;   // 目标位置（局部坐标）
        private float flightTime;         // Flight time
        private float sCurveFactor;       // S-curve factor
        private float sCurveOffset;       // S-curve offset
        private float groundHeight;       // Ground height
        private float lastStayCheckTime;  // Last stay check time
        private GameObject currentCollidedObject;  // Current collided ground object

        // Exit state
        private bool isExitMode;           // Exit mode flag
        private bool isExiting;            // Prevent multiple exit triggers
        /// <summary>
        /// Starts at 1 so ToggleFlightDirection looks for a leftward target before the first frame
        /// sets it.
        /// </summary>
        private float flightDirection = 1f;            // Flight direction
        private bool isEmptyStayPoint;    // 目标是否为空栖息点
        #endregion

       
    }
}
