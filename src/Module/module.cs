/*
 * Holds the game's modules, at most one per concrete type, and passes the engine's calls on to
 * them. Initialize, BeforeUpdate, Update and the develop-view toggle go to every registered module
 * in the dictionary's enumeration order. Saving builds one StreamFolder with a child folder for
 * each module that implements IModuleSave or IModuleGlobalSave, named by the module type's full
 * name. Loading hands each such module its folder back. ModuleBase supplies empty virtual hooks,
 * so a module overrides only the ones it uses and opts into saving by implementing the save
 * interfaces.
 */
namespace DalraDor.Module {
    using System.Collections.Generic;
    using DalraDor.File;
    using System;
    using DalraDor.Script;

    //================================================================================
    // モジュール管理クラス
    //================================================================================
    public class ModuleManager : SingletonClass<ModuleManager> {

        //================================================================================
        //　内部変数
        //================================================================================
        //モジュールリスト
        private Dictionary<Type,ModuleTable> moduleList = new Dictionary<Type, ModuleTable>();

        public ModuleManager()
        {
        }

        //--------------------------------------------------------------------------------
        //  モジュールを取得
        //--------------------------------------------------------------------------------
        public T GetModule<T>() where T : DalraDor.Module.ModuleBase {
            Type type = typeof(T);
            // The key is exactly typeof(T), so a module registered as a subclass is not found when
            // asked for by its base type.
            if( moduleList.TryGetValue( type , out ModuleTable m) ) {
                if( m.Module is T res ) {
                    return res;
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------------
        //  モジュールを追加
        //  Typeはクラスに依存するので予測できない at Singleton class.
        //--------------------------------------------------------------------------------
        public void Add( DalraDor.Module.ModuleBase module ) {
            Type type = module.GetType();
            // Registration is keyed by the module's runtime type; a second module of the same type
            // is dropped and the first one stays.
            if( moduleList.ContainsKey( type )) {
                return;
            }
            ModuleTable table = new ModuleTable(module);
            moduleList.Add(type, table);
        }

        //================================================================================
        //  初期化
        //================================================================================
        public void Initialize() {
            // Modules are initialized in the dictionary's enumeration order.
            foreach( var module in moduleList ) {
                module.Value.Module.Initialize();
            }
        }

        //================================================================================
        //  更新
        //================================================================================
        public void Update(float deltaTime) {
            foreach( var module in moduleList ) {
                module.Value.Module.Update(deltaTime);
            }
        }

        public void BeforeUpdate() {
            foreach( var module in moduleList ) {
                module.Value.Module.BeforeUpdate();
            }
        }

        public void ToggleDevelopView(bool isActive) {
            foreach (var module in moduleList) {
                module.Value.Module.OnToggleDevelopView(isActive);
            }
        }


        //--------------------------------------------------------------------------------
        //モジュールセーブデータインターフェースを利用する場合
        //--------------------------------------------------------------------------------
        public StreamFolder OnModuleSave() {
            StreamFolder res = new StreamFolder();
            foreach (var module in moduleList) {
                if (module.Value.Module is IModuleSave iModuleSave) {
                    // Each module writes into its own fresh folder, so keys such as "quick" used
                    // by one module cannot clash with another module's keys.
                    StreamFolder save = new StreamFolder();
                    iModuleSave.OnModuleSave(save);
                    res.AddFolder(module.Key.FullName, save);
                }
            }
            // When no folder was added, null is returned instead of an empty folder.
            if (res.Folders.Count > 0) {
                return res;
            }
            return null;
        }

        /// <summary>
        /// moduleFolder must be non-null. Each save module is handed the child folder named by its
        /// type's full name, or the folder "module" of a save written when all modules shared it.
        /// </summary>
        public void OnModuleLoad(StreamFolder moduleFolder) {
            foreach (var module in moduleList) {
                if (module.Value.Module is IModuleSave iModuleSave) {
                    // A module with neither folder is not called and keeps its current state.
                    if (moduleFolder.Folders.TryGetValue(module.Key.FullName, out StreamFolder load) || moduleFolder.Folders.TryGetValue("module", out load)) {
                        iModuleSave.OnModuleLoad(load);
                    }
                }
            }
        }

        public StreamFolder OnModuleGlobalSave() {
            StreamFolder res = new StreamFolder();
            foreach (var module in moduleList) {
                if (module.Value.Module is IModuleGlobalSave iModuleGlobalSave) {
                    StreamFolder save = new StreamFolder();
                    iModuleGlobalSave.OnModuleGlobalSave(save);
                    res.AddFolder(module.Key.FullName, save);
                }
            }
            // As in OnModuleSave, an empty result is returned as null.
            if (res.Folders.Count > 0) {
                return res;
            }
            return null;
        }

        /// <summary>
        /// moduleFolder must be non-null. Each global-save module is handed the child folder named
        /// by its type's full name, or the folder "module" of a save written when all modules shared it.
        /// </summary>
        public void OnModuleGlobalLoad(StreamFolder moduleFolder) {
            foreach (var module in moduleList) {
                if (module.Value.Module is IModuleGlobalSave iGlobalSave) {
                    if (moduleFolder.Folders.TryGetValue(module.Key.FullName, out StreamFolder load) || moduleFolder.Folders.TryGetValue("module", out load)) {
                        iGlobalSave.OnModuleGlobalLoad(load);
                    }
                }
            }
        }
        

        //モジュールテーブル
        public struct ModuleTable {
            /// <summary>
            /// Holder for the module. The struct is copied into the dictionary, but the reference
            /// inside still points at the same module instance.
            /// </summary>
            public ModuleBase Module;
            
            public ModuleTable(ModuleBase module) {
                this.Module = module;
            }
        }
    };

    //================================================================================
    // モジュール基底クラス
    //================================================================================
    public abstract class ModuleBase {
        public ModuleBase() {
        }

        /// <summary>
        /// Every hook here is empty, so a module that does not override one does nothing for that
        /// call.
        /// </summary>
        public virtual void Initialize() {
        }

        /// <summary>
        /// Called at ScriptSystem
        /// </summary>
        public virtual void BeforeUpdate() {
        }

        /// <summary>
        /// Reached through ModuleManager.Update with the deltaTime passed to it.
        /// </summary>
        public virtual void Update(float deltaTime) {
        }

        public virtual void OnToggleDevelopView(bool isActive) {

        }

    }

}
