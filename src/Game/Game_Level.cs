/*
 * Runs each stage of the battle from cake setup to the result sequence. It spawns the cake for the
 * current stage, and for the next stage when that stage is in the same level, and places candles
 * or cherries on them with downward raycasts. It then builds the level logic object and polls it
 * each frame until it reports an end. A win inside a level slides the next cake into place and
 * starts the next stage. A win at the end of a level runs an award sequence that waits for
 * `endRandAward`/`endGetAward`, adds gold, and reloads through `loadObjsAndScene`. A loss or lock
 * rewinds `sStayLevelIndex` to the level's start, and all of this shares the static fields at the
 * bottom.
 */
namespace Game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using CommonCode;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public static class Game_Level
    {
        /// <summary>
        /// Rebuilds the cake objects for `Game_SaveLoad.sStayLevelIndex`. For example, if index 4
        /// and index 5 both have `rLevel` 2, both cakes are spawned. If index 5 has `rLevel` 3,
        /// only the current cake exists and `_nextLevelObj` stays null. Later `coRunNewLevel`
        /// passes `_curLevelObj` to `init`, so this must run before a level is started on a fresh
        /// cake.
        /// </summary>
        public static void loadObjsAndScene()
        {
            // Both old cakes are destroyed and their fields nulled first, so a repeated call never
            // leaves a stale cake in the scene.
            _curLevelObj.safeDestory();
            _curLevelObj = null;
            _nextLevelObj.safeDestory();
            _nextLevelObj = null;

            var scene = Glb<Game_Scene_Battle>.Inst;
            // The camera jumps back to the start position only while `_curLevel` is still set, as
            // in the `coLevelEnd` path. The lock and final-level paths null `_curLevel` first and
            // position the camera through `enterCam` instead.
            if( _curLevel != null )
            {                                
                var camTrans = Camera.main.transform;
                var startPos = scene.getScenePos( "_pos_startCam" );
                camTrans.transTo( startPos, -1 );
            }            
            var levelIndex = Game_SaveLoad.sStayLevelIndex;
            var curLevelData = Vals.Inst.getLevelData( levelIndex );
            var nextLevelData = Vals.Inst.getLevelData( levelIndex+1 );
            // An out-of-range stay index falls back to level data 0. `nextLevelData` is still read
            // from the original index + 1.
            if( curLevelData == null )
            {
                curLevelData = Vals.Inst.getLevelData( 0 );
            }
            var curPos = scene.getScenePos( "_pos_curLevelObj" );
            var nextPos = scene.getScenePos( "_pos_nextLevelObj" );
            
            _curLevelObj = UnityEngine.Object.Instantiate( 
                curLevelData._cakePfb.loaded, 
                curPos.position, 
                Quaternion.identity );
            _curLevelObj.name = curLevelData._cakePfb.rResName;
            // Each cake is parented under the battle scene root, so the cake and its blocks belong
            // to that scene.
            _curLevelObj.transform.parent = scene.rTrans;
            // Blocks are placed after the cake sits at its final position, because `loadBlocks`
            // raycasts in world space against the cake's colliders.
            _curLevelObj.loadBlocks( curLevelData );

            // A second cake is shown only for a following stage of the same level. A null result
            // or a different `rLevel` leaves the next slot empty.
            if( nextLevelData != null && nextLevelData.rLevel == curLevelData.rLevel )
            {
                _nextLevelObj = UnityEngine.Object.Instantiate( 
                    nextLevelData._cakePfb.loaded, 
                    nextPos.position, 
                    Quaternion.identity );
                _nextLevelObj.name = nextLevelData._cakePfb.rResName;
                _nextLevelObj.transform.parent = scene.rTrans;
                _nextLevelObj.loadBlocks( nextLevelData );
            }

            // The cake's resource name doubles as the id passed to the environment lighting.
            var cakeId = curLevelData._cakePfb.rResName;
            Game_Env.Inst.changeCakeLight( cakeId, -1 );
        }

        /// <summary>
        /// Places one prefab per hit for each block record. A start point 30 units above the cake
        /// origin is offset by a vector of length `_disToCenter`, rotated about Y by `-_angle`. A
        /// ray is then cast 300 units down on the cake layer, reaching 270 units below the origin.
        /// The created transforms are stored as userdata on the cake.
        /// </summary>
        private static void loadBlocks( this GameObject levelObj, Data_Level levelData )
        {
            Data_Level_Block[] blockArr = levelData._block;
            // A null or empty block array returns before `setUserdata`, so such a cake gets no
            // block list attached.
            if( blockArr == null || blockArr.Length < 1 ) return;            
            
            GameObject pfb = null;
            Transform levelTrans = levelObj.transform;
            Vector3 startPos = levelTrans.position;
            startPos.y += 30;
            List<Transform> blockList = new List<Transform>();
            for( var i = 0; i < blockArr.Length; i++ )
            {
                Data_Level_Block block = blockArr[ i ];

                // `default` shares the `Block` case, so any block type other than `Cherry` gets
                // the candle prefab.
                switch( block._blockType )
                {
                    case eBlock_Type.Block:
                    default:
                        // The level's own candle prefab is used when its resource name is set.
                        // Otherwise the shared default candle sample is used.
                        pfb = levelData._candlePfb.rResName.isNotNull() ? 
                            levelData._candlePfb.loaded : Vals.Inst._candleSampleDefault.loaded;
                        break;
                    case eBlock_Type.Cherry:
                        pfb = Vals.Inst._cherryDefault.loaded;
                        break;
                }

                var dis = new Vector3( 0, 0, block._disToCenter );
                dis = dis.rotateY( -block._angle );

                var blockPos = startPos + dis;
                // `RaycastAll` reports every collider on the ray, so one block point can yield
                // several blocks if cake parts are stacked under it.
                var raycasts = Physics.RaycastAll( blockPos, Vector3.down, 300, global::Ex.toBit( eLayer.cake ) );
                foreach( var raycast in raycasts )
                {
                    var cakePart = raycast.collider.GetComponent<Game_ObjCakePart>();
                    if( cakePart == null ) continue;
                    // Hits on cake parts whose root is another cake are skipped, so a nearby
                    // next-stage cake never receives this cake's blocks.
                    if( cakePart.rRootObj != levelObj ) continue;

                    var raycastPos = raycast.point;
                    var blockObj = UnityEngine.Object.Instantiate<GameObject>( pfb, raycastPos, Quaternion.identity );
                    var blockTrans = blockObj.transform;
                    // The block is parented to the hit part so it follows that part. Its world
                    // position is then set again to the hit point after reparenting.
                    blockTrans.parent = raycast.collider.transform;
                    blockTrans.position = raycastPos;
                    blockList.Add( blockTrans );
                }
            }

            // The list holds every placed block across all records and is empty if no ray hit this
            // cake.
            levelObj.setUserdata( blockList );            
        }

        /// <summary>
        /// Looks up level data by index and hands it to the shared `change`. A missing entry is
        /// logged and nothing starts.
        /// </summary>
        public static void change( int index, bool levelReset = false )
        {
            var levelData = Vals.Inst.getLevelData( index );
            if( levelData == null )
            {
                Ex.log( "no level index : " + index );
                return;
            }

            change( levelData, levelReset );
        }

        /// <summary>
        /// Loads level data from the Resources path `prefab/level/{levelId}`. A failed load is
        /// logged and ignored.
        /// </summary>
        public static void change( string levelId, bool levelReset = false )
        {
            var levelDataPath = $"prefab/level/{levelId}";
            var levelData = Resources.Load<Data_Level>( levelDataPath );
            if( levelData == null )
            {                
                Ex.log( "no level at path : " + levelDataPath );
                return;
            }

            change( levelData, levelReset );
        }

        public static IGame_Level rCurLevel { get { return _curLevel; } }
        /// <summary>
        /// Holds -1 until the first loss. After a loss it holds the stay index at the moment of
        /// losing, before the rewind to the level start.
        /// </summary>
        public static int rLoseLevelIndex { get { return _loseLevelIndex; } }

        /// <summary>
        /// Sets `_levelData`, which later branches read for `rLevel` and `rStage`, and starts the
        /// stage coroutine. With `levelReset`, `_curLevel` is dropped so the coroutine takes its
        /// first-start branch, which also tweens the camera.
        /// </summary>
        static void change( Data_Level levelData, bool levelReset = false )
        {            
            if( levelReset )
            {
                _curLevel = null;
            }
            Ex.log( $"load level {levelData.rLevel}-{levelData.rStage}" );
            _levelData = levelData;
            Glb.startCo( coRunNewLevel( levelData ) );

            // ad continue
            if( UnityAndroid._rtAdContinueCd > 0 )
            {
                // The ad-continue cooldown counts down once per stage change and stops at 0.
                UnityAndroid._rtAdContinueCd--;
            }
            if( levelData.rStage == 1 )
            {                
                // Entering stage 1 of a level restores the ad-continue count from config.
                UnityAndroid._rtAdContinueNum = Config_Dalvetor.Inst._adContinueNum;
            }
        }

        /// <summary>
        /// Resumes the current level object instead of building a new one. It passes null level
        /// data, so it must only be called while `_curLevel` is set, because the first-start branch
        /// reads `levelData._levelType`.
        /// </summary>
        public static void continuePlay()
        {
            Glb.startCo( coRunNewLevel( null, true ) );
        }

        /// <summary>
        /// Runs one stage end to end. It picks how to start, polls `isEnd` once per frame, waits
        /// for `coEnd`, then branches on win, lose or any other status. A win continues either into
        /// the next stage or into an award sequence.
        /// </summary>
        static IEnumerator coRunNewLevel( Data_Level levelData, bool isContinuePlay = false )
        {
            Ui_Misc.Inst.setLevelShowLock( false );
            var scene = Glb<Game_Scene_Battle>.Inst;

            if( _curLevel == null )
            {
                Ui_Misc.Inst.show( true, true, false );
                // The level logic class is created by the name of the level type enum value. The
                // result is cast to `IGame_Level` and bound to the current cake.
                _curLevel = Factory.create( levelData._levelType.ToString() ) as IGame_Level;
                _curLevel.init( levelData, _curLevelObj );

                var camTrans = Camera.main.transform;
                var startPos = scene.getScenePos( "_pos_startCam" );
                camTrans.transTo( startPos, 1 );

                _curLevel.start();
            }
            else
            {
                // A new stage builds fresh level logic. A continue keeps the existing logic, calls
                // `continuePlay`, and passes true as the third UI flag.
                if( !isContinuePlay )
                {
                    Ui_Misc.Inst.show( true, true, false );
                    _curLevel = Factory.create( levelData._levelType.ToString() ) as IGame_Level;
                    _curLevel.init( levelData, _curLevelObj );
                    _curLevel.start();
                }
                else
                {
                    Ui_Misc.Inst.show( true, true, true );
                    _curLevel.continuePlay();
                }                
            }

            var levelStatus = _curLevel.isEnd();
            // The status is sampled before the first yield, so a level that ends immediately skips
            // the wait.
            while( levelStatus == eLevelStatus.none )
            {
                yield return null;
                levelStatus = _curLevel.isEnd();
            }
            // The battle UI is hidden before the end sequence runs.
            Glb<Ui_Battle>.Inst.gameObject.to( false );
            
            // handle End

            yield return _curLevel.coEnd();
            
            if( levelStatus == eLevelStatus.win )
            {
                Ui_Misc.Inst.show( true, true, false );

                // check end level
                if( Vals.Inst.isEndLevel( Game_SaveLoad.sStayLevelIndex ) )
                {
                    // At the last stage of a level, the stay index is advanced here, before the
                    // award sequence. `coLevelEnd` reloads and restarts from that advanced index,
                    // and the final check below also uses it.
                    Ex_GameObject.gc();
                    Game_SaveLoad.sStayLevelIndex++;

                    var cakeTrans = _curLevelObj.transform;
                    cakeTrans.DOKill();
                    // The cake's tweens are killed, its X rotation is snapped to 295, and it is
                    // tweened to 359.99 over 0.5s.
                    cakeTrans.eulerAngles = new Vector3( 295, 0, 0 );

                    var endAngles = new Vector3( 359.99f, 0, 0 );
                    cakeTrans.DOLocalRotate( endAngles, 0.5f, RotateMode.Fast );
                    
                    var curObjPos = scene.getScenePos( "_pos_curLevelObj" );
                    cakeTrans.DOMove( curObjPos.position, 0.5f );

                    var titleOffset = new Vector3( -0.6f, 1, -6 );
                    var titleCurve = Ui_Misc.Inst.rWinTitleCurve;
                    Glb<Ui_Misc>.Inst.rWinTitle.gameObject.to( true );
                    Vals.Inst._snd._snd_game_win.loaded.play();
                    Vals.Inst._snd._snd_boss_zoom_in.loaded.play();
                    var titleRect = Ui_Misc.Inst.rWinTitle.rectTransform;
                    titleRect.position = cakeTrans.position + titleOffset;
                    var scale = Vector3.zero;
                    titleRect.localScale = scale;
                    // Tweens a value from 0 to 1 over 0.2s. Each step scales the title by 0.015
                    // times the curve at that value, so a curve ending at 1 leaves the title at
                    // scale 0.015.
                    DOTween.To( () => { return 0f; }, ( val ) =>
                    {
                        var curScale = 0.015f * titleCurve.Evaluate( val );
                        scale.x = curScale;
                        scale.y = curScale;
                        scale.z = curScale;
                        titleRect.localScale = scale;
                    }, 1f, 0.2f )
                    .SetEase( Ease.Linear );

                    yield return new WaitForSeconds( 0.1f );

                    if( Vals.Inst.isFinalLevel( Game_SaveLoad.sStayLevelIndex ) )
                    {
                        yield return coFinalLevelEnd();
                    }
                    else
                    {
                        yield return coLevelEnd();
                    }
                }
                else
                {                    
                    // Handles a win on a stage that is not the level's end, by advancing to the
                    // next cake in the same level.
                    Vals.Inst._snd._snd_switch_cake.loaded.play( 0.9f );

                    // Both lookups use the index before its increment further down, so +1 is the
                    // stage about to start. A boss or reward hint shows only when that stage ends
                    // the level.
                    var isNextLevelEnd = Vals.Inst.isEndLevel( Game_SaveLoad.sStayLevelIndex + 1 );
                    var nextLevelData = Vals.Inst.getLevelData( Game_SaveLoad.sStayLevelIndex + 1 );

                    var cakeTrans = _curLevelObj.transform;
                    cakeTrans.DOKill();
                    cakeTrans.eulerAngles = new Vector3( 295, 0, 0 );

                    var endAngles = new Vector3( 359.99f, 0, 0 );
                    cakeTrans.DOLocalRotate( endAngles, 0.5f, RotateMode.Fast );

                    yield return new WaitForSeconds( 0.6f );

                    Game_CamFx.Inst.show( eCamFxType.cakeSmall_explode, true );
                    _curLevel.endCandlesFall( true );
                    // The cake is destroyed after the explosion effect and falling candles start,
                    // so `_curLevelObj` refers to a destroyed object until it is reassigned below.
                    cakeTrans.gameObject.safeDestory();
                    Vals.Inst._snd._snd_boom_cake_normal.loaded.play();

                    // cam shake
                    var mainCamTrans = Camera.main.transform;
                    // The camera backs off 1.5 units along its forward axis, shifts 1 down and 1
                    // along +X, and adds a small local rotation. After 0.5s it returns to the
                    // start position over 0.5s.
                    var backCamPos = mainCamTrans.position - mainCamTrans.forward * 1.5f;
                    backCamPos.y -= 1;
                    backCamPos.x += 1;
                    mainCamTrans.DOMove( backCamPos, 0.5f ).SetEase( Ease.OutQuad );

                    var backAngles = new Vector3( -1, -2, 0 );
                    mainCamTrans.DOLocalRotate( backAngles, 0.5f, RotateMode.LocalAxisAdd );

                    Ex.delayCall( 0.5f, () =>
                    {
                        var startPos = scene.getScenePos( "_pos_startCam" );
                        mainCamTrans.transTo( startPos, 0.5f, null, Ease.InQuad );
                    } );

                    if( isNextLevelEnd )
                    {
                        if( nextLevelData._levelType == eLevel_Type.BossLevel )
                        {
                            Ui_Misc.Inst.showBossHint();
                        }
                        else
                        {
                            Ui_Misc.Inst.showRewardHint();
                        }                        
                    }

                    // Preloads the stage two ahead, which becomes the next-slot cake after the
                    // shift below. It only does so when that stage is in the same level, spawning
                    // it at the preload position and tweening it into the next slot over 1s.
                    var preloadLevelIndex = Game_SaveLoad.sStayLevelIndex + 2;
                    var preloadLevelData = Vals.Inst.getLevelData( preloadLevelIndex );
                    GameObject preloadObj = null;
                    if( preloadLevelData != null && preloadLevelData.rLevel == _levelData.rLevel )
                    {
                        var preloadStartPos = scene.getScenePos( "_pos_preloadLevelObjPos" );
                        var preloadEndPos = scene.getScenePos( "_pos_nextLevelObj" );
                        preloadObj = UnityEngine.Object.Instantiate( 
                            preloadLevelData._cakePfb.loaded, 
                            preloadStartPos.position, 
                            Quaternion.identity );
                        preloadObj.name = preloadLevelData._cakePfb.rResName;
                        preloadObj.transform.parent = scene.rTrans;
                        preloadObj.loadBlocks( preloadLevelData );

                        preloadObj.transform.DOMove( preloadEndPos.position, 1 ).SetEase( Ease.InOutSine );
                    }

                    // move next level cake out of this level, move in to current level position
                    if( _nextLevelObj != null )
                    {
                        var nextLevelPos = scene.getScenePos( "_pos_nextLevelObj" );
                        var curLevelPos = scene.getScenePos( "_pos_curLevelObj" );

                        // The Catmull-Rom path passes through the midpoint between the next and
                        // current slots, pushed 5 units along +X, so the cake swings around
                        // instead of sliding straight.
                        var moveCtrlPos = nextLevelPos.position + (curLevelPos.position - nextLevelPos.position) * 0.5f;
                        moveCtrlPos.x += 5;

                        var movePath = new Vector3[]
                        {
                            moveCtrlPos,
                            curLevelPos.position
                        };
                        _nextLevelObj.transform.DOPath( movePath, 1, PathType.CatmullRom ).SetEase( Ease.InOutSine );

                        var cakeId = _nextLevelObj.name;
                        Game_Env.Inst.changeCakeLight( cakeId, 1 );
                    }

                    var levelObjOut = scene.getScenePos( "_pos_levelObjOut" );

                    // Waits 1.05s so the 1s cake moves finish before the objects are reassigned.
                    yield return new WaitForSeconds( 1.05f );

                    Game_SaveLoad.sStayLevelIndex++;
                    
                    // Cakes are shifted before `change` because the new stage is bound to whatever
                    // `_curLevelObj` holds. `_nextLevelObj` becomes null when no preload was made.
                    _curLevelObj = _nextLevelObj;
                    _nextLevelObj = preloadObj;
                    change( Game_SaveLoad.sStayLevelIndex );
                }
            }
            else if( levelStatus == eLevelStatus.lose )
            {
                Ui_Misc.Inst.show( true, true, false );

                // Handles a loss with a fail effect, then a camera pull of 12 units back along
                // forward on a curve with a rotation shake.
                Game_CamFx.Inst.show( eCamFxType.spd_line_fail, true );

                // change to lose scene
                var mainCamTrans = Camera.main.transform;
                var loseCamPos = mainCamTrans.position - mainCamTrans.forward * 12;
                mainCamTrans.DOMove( loseCamPos, 1 ).SetEase( Vals.Inst._game._loseCamCurve );
                mainCamTrans.DOShakeRotation( 0.5f, 1, 36, 90, true );

                var stayLevelIndex = Game_SaveLoad.sStayLevelIndex;
                // The losing index is kept for `rLoseLevelIndex`, and the save index is rewound to
                // the first stage of the current level.
                _loseLevelIndex = stayLevelIndex;
                var backLevelIndex = Vals.Inst.getLevelStartIndex( stayLevelIndex );
                Game_SaveLoad.sStayLevelIndex = backLevelIndex;
                yield return new WaitForSeconds( 0.5f );

                // Under a white flash, the battle scene and UI are swapped for the lose scene. The
                // lose page depends on the stage: with a threshold of 2, stages 1 and 2 get the
                // soon-restart page and stage 3 gets the regular one.
                Ui_GlbMask.flashScreen( Color.white, 0.5f, 0.5f, () =>
                {
                    Glb<Ui_Battle>.Inst.gameObject.to( false );
                    Glb<Game_Scene_Battle>.Inst.hide();
                    var loseScene = Glb.glbInst( Vals.Inst._sceneLose.loaded ).GetComponent<Game_Scene>();
                    loseScene.gameObject.to( true );
                    loseScene.enterCam( -1, null, null );

                    // sample page
                    if( _levelData.rStage <= Vals.Inst._game._soonRestartBelowStage )
                    {
                        var uiLoseObj = Glb.glbInst( Vals.Inst._ui._uiLose_SoonRestart.loaded );
                        var uiLose = uiLoseObj.GetComponent<Ui_Generic>();                        
                        uiLose.init( _curLevel.rLevelData );
                    }
                    else
                    {
                        var uiLoseObj = Glb.glbInst( Vals.Inst._ui._uiLose.loaded );
                        var uiLose = uiLoseObj.GetComponent<Ui_Generic>();                        
                        uiLose.init( _curLevel.rLevelData );
                    }
                }, null );
            }
            else
            {                
                // level lock
                Game_SaveLoad.sStayLevelIndex = Vals.Inst.getLevelStartIndex( Game_SaveLoad.sStayLevelIndex );
                // Handles any status other than win or lose. The index is rewound to the level
                // start and `_curLevel` is cleared so the next `change` takes the first-start
                // branch. Under a flash, the battle scene is re-entered, the cakes rebuilt and the
                // title UI shown.
                _curLevel = null;

                Ui_GlbMask.flashScreen( Color.white, 0.5f, 0.5f, () =>
                {                    
                    var battleScene = Glb.glbInst( Vals.Inst._sceneBattle.loaded ).GetComponent<Game_Scene>();
                    battleScene.enterCam( 1, null, null );

                    loadObjsAndScene();
                    Glb.glbInst( Vals.Inst._ui._uiTitle.loaded );
                }, null );
            }
        }

        /// <summary>
        /// Clears the flag that the random-award wait loop in `coLevelEnd` spins on. Both award
        /// coroutines set their flags to true on entry, so a call made before that is overwritten.
        /// </summary>
        public static void endRandAward()
        {
            _stayRandAward = false;
        }

        /// <summary>
        /// Clears the flag that both award coroutines wait on before the cherries are turned into
        /// gold.
        /// </summary>
        public static void endGetAward()
        {
            _stayGetAward = false;
        }

        /// <summary>
        /// Runs the end-of-level award sequence. The camera flies 120 units toward the cake while
        /// its forward direction turns to face the cake, and the cake explodes. The award root
        /// moves in and the win UI appears, then the sequence waits for `endRandAward` before
        /// drawing a random award and for `endGetAward` before paying it out. Finally it reloads
        /// the cakes and starts the stage at the already-advanced index.
        /// </summary>
        static IEnumerator coLevelEnd()
        {
            _stayRandAward = true;
            _stayGetAward = true;

            var cakeTrans = _curLevelObj.transform;
            var cakeCenterPos = cakeTrans.position;
            var mainCamTrans = Camera.main.transform;
            var winCamDir = (cakeCenterPos - mainCamTrans.position).normalized;
            var winCamPos = mainCamTrans.position + winCamDir * 120;
            // After 0.3s the cake is hidden rather than destroyed, so `_curLevelObj` stays valid
            // for `loadObjsAndScene` to destroy later.
            Ex.delayCall( 0.3f, () =>
            {
                cakeTrans.gameObject.to( false );
                Game_CamFx.Inst.show( eCamFxType.cake_explode, true );
                _curLevel.endCandlesFall();
            } );
            Game_CamFx.Inst.show( eCamFxType.spd_line, true );
            var startDir = mainCamTrans.forward;
            mainCamTrans.DOMove( winCamPos, 2.5f ).SetEase( Vals.Inst._game._levelEndCamCurve );
            DOTween.To( () =>
            {
                return 0f;
            }, ( val ) =>
            {
                // Lerping between two unit vectors gives a shorter vector partway through, so the
                // result is normalized before it is used as the forward direction.
                var curDir = Vector3.Lerp( startDir, winCamDir, val );
                mainCamTrans.forward = curDir.normalized;
            }, 1f, 1 )
            .SetEase( Ease.InOutQuad );
            yield return new WaitForSeconds( 0.6f );

            Glb<Ui_Misc>.Inst.rWinTitle.gameObject.to( false );
            Ex.delayCall( 0.3f, () =>
            {
                Game_CamFx.Inst.show( eCamFxType.spd_line, false );
            } );
            Game_Env.Inst.changeLight( "award", 0.6f );

            var levelAwardRoot = Ui_Misc.Inst.rLevelAwardRoot;
            levelAwardRoot.gameObject.to( true );
            // The award root starts 15000 units away on its local Z axis and moves to its local
            // origin over 0.9s on the award curve.
            levelAwardRoot.localPosition = new Vector3( 0, 0, 15000 );
            Vector3 endPos = Vector3.zero;
            levelAwardRoot.DOLocalMove( endPos, 0.9f ).SetEase( Vals.Inst._game._levelAwardMoveCurve );
            
            Ex.delayCall( 0.3f, () =>
            {
                Game_CamFx.Inst.show( eCamFxType.randAward, true );
            } );
            yield return new WaitForSeconds( 0.9f );

            // get rand award
            var uiWin = Glb.glbInst( Vals.Inst._ui._uiWin.loaded );

            while( _stayRandAward )
            {
                yield return null;
            }
            Vals.Inst._snd._snd_gift_open.loaded.play();
            Game_CamFx.Inst.show( eCamFxType.award_explode, true );
            Game_CamFx.Inst.show( eCamFxType.randAward, false );
            // One entry is drawn from `_levelAward`, and its cherry pile is spawned under the
            // award root. The text shows its amount, so an award of 50 reads "+50g".
            Vals_Award resAward = global::Ex.rand( Vals.Inst._levelAward );
            var cherryObj = UnityEngine.Object.Instantiate<GameObject>( resAward._cherryPile.loaded, levelAwardRoot );
            var resCherryTrans = cherryObj.transform;
            resCherryTrans.gameObject.to( true );
            var levelAwardMsg = Ui_Misc.Inst.rLevelAwardMsg;
            levelAwardMsg.text = $"+{resAward._award}g";
            levelAwardMsg.rectTransform.parent.gameObject.to( true );
            
            while( _stayGetAward )
            {
                yield return null;
            }

            Game_CamFx.Inst.show( eCamFxType.award_explode, false );

            // tween resAward._cherryPile to money    
            // 逐週加錢
            var curGold = Game_SaveLoad.sGold;
            // Each child of the pile flies to the gold icon along a curve through a point 40% of
            // the way, turned randomly by -60 to 60 degrees about Z. The flights start 0.05s
            // apart. As each one lands, gold is set partway toward the total. For example, with
            // 100 gold, a 50 award and 5 children, child 2 sets 120 and the last child sets 140,
            // and the flash callback writes the full 150.
            var resGold = curGold + resAward._award;
            Vector3 targetPos = Ui_Misc.Inst.rGoldPos;
            var goldTween = Ui_Misc.Inst.rGoldTrans.GetComponent<CommonCode.Tween>();
            var childCount = resCherryTrans.childCount;
            for( var i = 0; i < childCount; i++ )
            {
                // `i` is shared across loop iterations in C#, so a per-iteration copy keeps each
                // completion callback's ratio correct.
                var orderI = i;
                var child = resCherryTrans.GetChild( i );
                var startPos = child.position;
                var disVec = targetPos- startPos;
                var midPos = startPos + (disVec * 0.4f).rotateZ( UnityEngine.Random.Range( -60f, 60f ) );
                var movePath = new Vector3[]
                {
                    startPos,
                    midPos,
                    targetPos
                };
                child.DOPath( movePath, 0.6f, PathType.CatmullRom ).SetEase( Ease.InExpo )
                    .OnComplete( () =>
                    {
                        goldTween.replay();
                        child.gameObject.to( false );
                        var ratio = (float)orderI / childCount;
                        var nextMoney = Mathf.Lerp( curGold, resGold, ratio );
                        Game_SaveLoad.sGold = (int)nextMoney;
                        Ui_Misc.Inst.refresh();
                        Vals.Inst._snd._snd_get_cherry.loaded.play();
                    } );
                child.DOScale( 0.5f, 0.6f ).SetEase( Ease.InExpo );
                yield return new WaitForSeconds( 0.05f );
            }
            yield return new WaitForSeconds( 0.3f );

            var scene = Glb<Game_Scene_Battle>.Inst;
            // The index captured here was already advanced in `coRunNewLevel`, so it names the
            // next level's first stage.
            var level = Game_SaveLoad.sStayLevelIndex;
            
            Ui_GlbMask.flashScreen( Color.white, 0.5f, 0.5f, () =>
            {
                resCherryTrans.gameObject.safeDestory();
                Game_SaveLoad.sGold = resGold;
                Ui_Misc.Inst.setLevelShowLock( false );
                Ui_Misc.Inst.refresh();
                // Restores the scene's lighting after the "award" lighting set above, then
                // rebuilds the cakes for the new index while the screen is flashed.
                Game_Env.Inst.changeLight( scene.rTagLight );
                levelAwardMsg.rectTransform.parent.gameObject.to( false );
                levelAwardRoot.gameObject.to( false );                
                // load next level
                loadObjsAndScene();

            }, null );
            yield return new WaitForSeconds( 1 );
            // `change` starts the stage with whatever `_curLevelObj` holds at this moment, so the
            // flash callback's `loadObjsAndScene` must have run by now.
            change( level );
        }

        /// <summary>
        /// Runs the same camera and explosion opening as `coLevelEnd`, but pays out the fixed
        /// `_finalAward` and shows the final win UI. It waits only on `endGetAward`, because the
        /// random-award flag is set but never polled here. It then clears `_curLevel` and returns
        /// to the title over a freshly entered battle scene.
        /// </summary>
        static IEnumerator coFinalLevelEnd()
        {
            _stayRandAward = true;
            _stayGetAward = true;

            var cakeTrans = _curLevelObj.transform;
            var cakeCenterPos = cakeTrans.position;
            var mainCamTrans = Camera.main.transform;
            var winCamDir = ( cakeCenterPos - mainCamTrans.position ).normalized;
            var winCamPos = mainCamTrans.position + winCamDir * 120;
            Ex.delayCall( 0.3f, () =>
            {
                cakeTrans.gameObject.to( false );
                Game_CamFx.Inst.show( eCamFxType.cake_explode, true );
                _curLevel.endCandlesFall();
            } );
            Game_CamFx.Inst.show( eCamFxType.spd_line, true );
            var startDir = mainCamTrans.forward;
            mainCamTrans.DOMove( winCamPos, 2.5f ).SetEase( Vals.Inst._game._levelEndCamCurve );
            DOTween.To( () =>
            {
                return 0f;
            }, ( val ) =>
            {
                var curDir = Vector3.Lerp( startDir, winCamDir, val );
                mainCamTrans.forward = curDir.normalized;
            }, 1f, 1 )
            .SetEase( Ease.InOutQuad );
            yield return new WaitForSeconds( 0.6f );

            Glb<Ui_Misc>.Inst.rWinTitle.gameObject.to( false );
            Ex.delayCall( 0.3f, () =>
            {
                Game_CamFx.Inst.show( eCamFxType.spd_line, false );
            } );
            Game_Env.Inst.changeLight( "award", 0.6f );

            // final award
            var finalAwardRoot = Ui_Misc.Inst.rFinalAwardRoot;
            finalAwardRoot.gameObject.to( true );
            finalAwardRoot.localPosition = new Vector3( 0, 0, 15000 );
            Vector3 endPos = Vector3.zero;
            finalAwardRoot.DOLocalMove( endPos, 0.9f ).SetEase( Vals.Inst._game._levelAwardMoveCurve );
            var finalAward = Vals.Inst._finalAward;
            // The cherry pile is spawned right away, at the award root's origin, so it travels in
            // with the root's move.
            var cherryObj = UnityEngine.Object.Instantiate<GameObject>( finalAward._cherryPile.loaded, finalAwardRoot );
            cherryObj.name = finalAward._cherryPile.rResName;
            var cherryTrans = cherryObj.transform;
            cherryTrans.localPosition = Vector3.zero;
            yield return new WaitForSeconds( 0.9f );
                       
            Glb.glbInst( Vals.Inst._ui._uiWin_Final.loaded );
                        
            // wait for get!!!
            while( _stayGetAward )
            {
                yield return null;
            }
            
            Game_CamFx.Inst.show( eCamFxType.award_explode, false );

            // tween finalAward._cherryPile to money    
            // 逐週加錢
            var curGold = Game_SaveLoad.sGold;
            var resGold = curGold + finalAward._award;
            Vector3 targetPos = Ui_Misc.Inst.rGoldPos;
            var goldTween = Ui_Misc.Inst.rGoldTrans.GetComponent<CommonCode.Tween>();
            var childCount = cherryTrans.childCount;
            // Uses the same staggered flight and partial gold updates as `coLevelEnd`. The flash
            // callback writes the full total.
            for( var i = 0; i < childCount; i++ )
            {
                var orderI = i;
                var child = cherryTrans.GetChild( i );
                var startPos = child.position;
                var disVec = targetPos - startPos;
                var midPos = startPos + ( disVec * 0.4f ).rotateZ( UnityEngine.Random.Range( -60f, 60f ) );
                var movePath = new Vector3[]
                {
                    startPos,
                    midPos,
                    targetPos
                };
                child.DOPath( movePath, 0.6f, PathType.CatmullRom ).SetEase( Ease.InExpo )
                    .OnComplete( () =>
                    {
                        goldTween.replay();
                        child.gameObject.to( false );
                        var ratio = (float)orderI / childCount;
                        var nextMoney = Mathf.Lerp( curGold, resGold, ratio );
                        Game_SaveLoad.sGold = (int)nextMoney;
                        Ui_Misc.Inst.refresh();
                        Vals.Inst._snd._snd_get_cherry.loaded.play();
                    } );
                child.DOScale( 0.5f, 0.6f ).SetEase( Ease.InExpo );
                yield return new WaitForSeconds( 0.05f );
            }
            yield return new WaitForSeconds( 0.3f );
            // `_curLevel` is cleared before reloading, so the `loadObjsAndScene` call below skips
            // its camera jump and the next `change` takes the first-start branch.
            _curLevel = null;

            Ui_GlbMask.flashScreen( Color.white, 0.5f, 0.5f, () =>
            {                
                // The pile's tweens are killed before the pile is destroyed.
                cherryTrans.DOKill();
                cherryTrans.gameObject.safeDestory();
                Game_SaveLoad.sGold = resGold;
                Ui_Misc.Inst.setLevelShowLock( false );
                Ui_Misc.Inst.refresh();
                finalAwardRoot.gameObject.to( false );
                var scene = Glb.glbInst( Vals.Inst._sceneBattle.loaded ).GetComponent<Game_Scene>();
                scene.enterCam( 1, null, null );
                loadObjsAndScene();
                Glb.glbInst( Vals.Inst._ui._uiTitle.loaded );

            }, null );
        }

        static int _loseLevelIndex = -1;
        /// <summary>
        /// These are the cakes in the current and next slots. The next slot is null whenever the
        /// following stage belongs to another level.
        /// </summary>
        static GameObject _curLevelObj;
        static GameObject _nextLevelObj;
        /// <summary>
        /// This is the running level logic. Null means the next stage start takes the first-start
        /// branch.
        /// </summary>
        static IGame_Level _curLevel;
        static Data_Level _levelData;
        /// <summary>
        /// The award flags are set true by the award coroutines and cleared by `endRandAward` and
        /// `endGetAward`.
        /// </summary>
        static bool _stayRandAward;
        static bool _stayGetAward;
    }
}
