/*
 * Builds character entities in two phases keyed by the same data row. SetupNewEntity runs once per
 * new GameObject: it attaches the component set, picks AI actions by the row's sub-type, adds an
 * optional behaviour tree and flow script that share one blackboard, and adds a character
 * controller. ConfigureCharacterEntity runs on every spawn, pooled or new, and resets view,
 * health, movement, weapon and vision values. DebugEngine values can override the row's attack and
 * health, and enemy values can be capped by difficulty.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using FlowCanvas;
using UnityEngine;
using UnityEngine.AI;

public class EntityCharacterFactory : EntityFactory {

    public EntityCharacterFactory()
	{
    }

    /// <summary>
    /// Parameter teamId is not read here; team assignment happens in the caller after setup.
    /// </summary>
    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId) {

        entity.GO.AddComponent<NavMeshAgent>();
        entity.Add<AIBrainComponent>();
        entity.Add<AnimationComponent>();
        entity.Add<CharacterComponent>();
        entity.Add<MoveComponent>();
        entity.Add<HealthComponent>();
        entity.Add<ViewComponent>();
        entity.Add<TargetComponent>();
        entity.Add<WeaponComponent>();
        entity.Add<CapturableComponent>();
        entity.Add<TeamComponent>();

        // Both the weapon and sub-type strings are parsed case-insensitively, so "sword" and
        // "Sword" match alike, while a string naming no enum member makes Enum.Parse throw.
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);

        WeaponType weaponType = (WeaponType)System.Enum.Parse(typeof(WeaponType), entityVO.WeaponType, true);
        entity.Get<WeaponComponent>().WeaponType = weaponType;

        CharacterType characterType = (CharacterType)System.Enum.Parse(typeof(CharacterType), entityVO.SubType, true);
        // A sub-type with no case here gets no AI actions at all, though it still receives every
        // component above.
        switch (characterType) {
            case CharacterType.Villager:
                // Only villagers get a resource component, starting empty with no profession;
                // their six actions cover one gather trip: find site, go, collect, find storage,
                // go, deposit.
                CharacterResourceComponent characterResource = entity.Add<CharacterResourceComponent>();
                characterResource.SetResourceType(ResourceType.Nothing);
                entity.Get<CharacterComponent>().SetProfessionType(ProfessionType.Nothing);
                AIBrainComponent villagerBrain = entity.Get<AIBrainComponent>();
                villagerBrain.Add<AIActionFindResourceSite>();
                villagerBrain.Add<AIActionGoToResourceSite>();
                villagerBrain.Add<AIActionCollectResource>();
                villagerBrain.Add<AIActionFindResourceStorageSite>();
                villagerBrain.Add<AIActionGoToResourceStorageSite>();
                villagerBrain.Add<AIActionDepositResource>();
                break;
            case CharacterType.Player:
                AddFightActions(entity.Get<AIBrainComponent>());
                break;
            case CharacterType.Warrior:
                // Warriors and enemies add a movement goal on top of the shared fight actions,
                // using the brain returned by AddFightActions.
                AddFightActions(entity.Get<AIBrainComponent>()).Add<AIActionGoToNearestEnemySpawnPoint>();
                break;
            case CharacterType.Enemy:
                AddFightActions(entity.Get<AIBrainComponent>()).Add<AIActionGoToMapCenter>();
                break;
        }

        bool hasBT = !string.IsNullOrEmpty(entityVO.BehaviourTree);
        bool hasFC = !string.IsNullOrEmpty(entityVO.Script);
        // One blackboard serves both the behaviour tree and the flow script, so both read the same
        // entity variable; none is added when both fields are empty.
        bool needsBlackboard = hasBT || hasFC;
        Blackboard blackboard = null;
        if (needsBlackboard) {
            blackboard = entity.GO.AddComponent<Blackboard>();
            blackboard.AddVariable(Constants.VAR_ENTITY, typeof(Entity));
            blackboard.SetValue(Constants.VAR_ENTITY, entity);
        }

        // Behaviour Tree
        if (hasBT) {
            BehaviourTreeComponent behaviourTreeComponent = entity.Add<BehaviourTreeComponent>();
            behaviourTreeComponent.BehaviourTreeOwner = entity.GO.AddComponent<BehaviourTreeOwner>();
            behaviourTreeComponent.BehaviourTreeOwner.blackboard = blackboard;
            // The loaded asset is cloned so each entity runs its own copy of the tree rather than
            // the shared resource.
            behaviourTreeComponent.BehaviourTreeOwner.behaviour = UnityEngine.Object.Instantiate(Resources.Load<BehaviourTree>(entityVO.BehaviourTree));
            behaviourTreeComponent.BehaviourTreeOwner.repeat = true;
        }

        // Flowcanvas Script
        if (hasFC) {
            ScriptComponent scriptComponent = entity.Add<ScriptComponent>();
            scriptComponent.FlowScriptController = entity.GO.AddComponent<FlowScriptController>();
            scriptComponent.FlowScriptController.blackboard = blackboard;
            scriptComponent.FlowScriptController.behaviour = UnityEngine.Object.Instantiate(Resources.Load<FlowScript>(entityVO.Script));
        }

        // Added disabled; a center at y 1 with height 2 makes the capsule span y 0 to y 2, and a
        // step offset of 0 stops it climbing any step.
        CharacterController characterController = entity.GO.AddComponent<CharacterController>();
        characterController.enabled = false;
        characterController.center = new Vector3(0.0f, 1.0f, 0.0f);
        characterController.height = 2.0f;
        characterController.stepOffset = 0.0f;
    }

    /// <summary>
    /// Adds the three target-chasing actions and returns the same brain so callers can chain one
    /// more action.
    /// </summary>
    private static AIBrainComponent AddFightActions(AIBrainComponent brain) {
        brain.Add<AIActionRunTowardsTarget>();
        brain.Add<AIActionRotateTowardsTarget>();
        brain.Add<AIActionStopMovingIfTargetFound>();
        return brain;
    }

    public static void ConfigureCharacterEntity(Entity entity, string uid, TeamID teamId) {
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
        CharacterType characterType = (CharacterType)System.Enum.Parse(typeof(CharacterType), entityVO.SubType, true);

        entity.Get<ViewComponent>().SetView(entityVO);

        // Row values are defaults; each debug field greater than 0 replaces them, otherwise the
        // row value is written back into DebugEngine so later spawns of that type reuse it.
        float hp = entityVO.Health;
        float attack = entityVO.Attack;
        switch (characterType) {
            case CharacterType.Enemy:
                if (DebugEngine.Instance.enemyAttack > 0) {
                    attack = DebugEngine.Instance.enemyAttack;
                }
                else {
                    DebugEngine.Instance.enemyAttack = attack;
                }
                // Example: row attack 10 with enemyAttack 0 stores 10; a max of 8 then gives
                // Mathf.Min(10, 8) = 8, while a max of 0 leaves 10 uncapped.
                float maxAttack = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyMaxAttackHard : DebugEngine.Instance.enemyMaxAttack;
                if (maxAttack > 0) {
                    attack = Mathf.Min(DebugEngine.Instance.enemyAttack, maxAttack);
                }

                if (DebugEngine.Instance.enemyHealth > 0) {
                    hp = DebugEngine.Instance.enemyHealth;
                }
                else {
                    DebugEngine.Instance.enemyHealth = hp;
                }
                float maxHP = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyMaxHealthHard : DebugEngine.Instance.enemyMaxHealth;
                if (maxHP > 0) {
                    hp = Mathf.Min(DebugEngine.Instance.enemyHealth, maxHP);
                }
                break;
            case CharacterType.Warrior:
                if (DebugEngine.Instance.warriorAttack > 0) {
                    attack = DebugEngine.Instance.warriorAttack;
                }
                else {
                    DebugEngine.Instance.warriorAttack = attack;
                }

                if (DebugEngine.Instance.warriorHealth > 0) {
                    hp = DebugEngine.Instance.warriorHealth;
                }
                else {
                    DebugEngine.Instance.warriorHealth = hp;
                }
                break;
            // Villagers get only a health override; their attack stays the row value.
            case CharacterType.Villager:
                if (DebugEngine.Instance.villagerHealth > 0) {
                    hp = DebugEngine.Instance.villagerHealth;
                }
                else {
                    DebugEngine.Instance.villagerHealth = hp;
                }
                break;
        }
        entity.Get<HealthComponent>().SetAllHealth(hp);
        
        CharacterComponent characterComponent = entity.Get<CharacterComponent>();
        characterComponent.CharacterUid = uid;
        characterComponent.CharacterRow = entityVO;
        characterComponent.SetCharacterType(characterType);

        MoveComponent moveComponent = entity.Get<MoveComponent>();
        moveComponent.Speed = entityVO.Speed;
        moveComponent.TurnSpeed = entityVO.TurnSpeed;
        
        WeaponComponent weaponComponent = entity.Get<WeaponComponent>();
        weaponComponent.WeaponRange = entityVO.WeaponRange;
        // Range is also stored squared, so a range of 5 gives 25.
        weaponComponent.WeaponRangeSquared = entityVO.WeaponRange * entityVO.WeaponRange;
        weaponComponent.AttackPower = attack;
        weaponComponent.CooldownTime = entityVO.WeaponCooldown;
        
        entity.Get<TargetComponent>().VisionRange = entityVO.TargetVisionRange;

        // The spawn sound is sent on each configure, so pooled reuse also plays it.
        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, entityVO.SpawnSound);
    }
}
