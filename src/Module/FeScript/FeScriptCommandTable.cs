/*
 * Wraps a script command's string arguments in CommandParam, which reads them as raw text,
 * converted strings, ints or bools through the global variable system. It also keeps a per-type
 * singleton table that maps command names to delegates. A caller first calls TryGetCommand, which
 * stores the looked-up delegate in the shared commandDelegate field. It then calls PlayCommand,
 * which wraps the raw argument array and runs that stored delegate. Because the field is shared on
 * the singleton, the two calls form a pair with no other lookup in between.
 */
namespace DalraDor.Module.FeScript {
    using DalraDor;
    using DalraDor.Value;
    using System.Collections.Generic;

    public class CommandParam {
        string[] param;

        public int Length { get { return param.Length; } }


        public CommandParam(string[] p) {
            param = p;
        }

        public CommandParam(CommandParam p) {
            // Cloning the array lets SetString on the copy leave the source's arguments untouched.
            param = (string[])p.param.Clone();
        }

        public string GetString(int no) {
            if (param.Length <= no) return null;
            // Unlike GetStringBeta, the text goes through the string variable converter rather
            // than being returned as written.
            return GlobalData.Instance.stringVariable.Convert(param[no]);
        }
        public string GetStringBeta(int no) {
            if (param.Length <= no) return null;
            return param[no];
        }
        public void SetString(int no, string str) {
            if (param.Length <= no) return;
            param[no] = str;
        }
    public int GetInt(int no) {
        // The fallback for a missing or unreadable argument is the variable data's default value
        // read as an int, or 0 when there is no default or it does not read as an int.
        var res = VariableData.Instance.Data.DefaultValue;
        int def = 0;
        if (res != null) {
            res.GetInt(out def);
        }
        if (param.Length <= no) return def;
        return VariableData.Instance.GetParamInt(def, param[no]);
    }
    public int GetInt(int no, int def) {
        if (param.Length <= no) return def;
        return VariableData.Instance.GetParamInt(def, param[no]);
    }

        public bool GetBool( int no, bool def )
        {
            if (param.Length <= no) return def;
            VariableData v = VariableData.Instance;
            string res;
            // The argument is evaluated as an expression. A bool result is returned as is. An int
            // result maps 0 to false and any other value to true. A failed evaluation or any other
            // result type gives def.
            if (!v.CalcExpression(param[no], out res)) return def;
            bool q;
            if (v.ResultValue.GetBool(out q)) return q;
            int n;
            if (v.ResultValue.GetInt(out n)) {
                if (n == 0) return false;
                else return true;
            }
            return def;
        }

        public string Join(string separator, int startIndex, int count) {
            return string.Join(separator, param, startIndex, count);
        }
        public string Join(string separator) {
            return string.Join(separator, param);
        }
    }
    /// <summary>
    /// FeScriptで利用するエイリアスを管理するクラス
    /// </summary>
    public class FeScriptCommandTable<T>  where T : class, new() {
        protected delegate WaitStatus FeScriptCommandDelegate(FeScriptPlayer fesCommand,
            List<FeScriptObject> objects, CommandParam param);
        /// <summary>
        /// Guards the double-checked creation in Instance; volatile on instance keeps a thread from
        /// seeing the reference before the object is fully built.
        /// </summary>
        private static object syncObj = new object();

        private static volatile T instance = default(T);

        /// <summary>
        /// スクリプトで利用する独自コマンドエイリアス
        /// </summary>
        protected Dictionary<string, FeScriptCommandDelegate> FeScriptCommands;

        protected FeScriptCommandDelegate commandDelegate;
        /// <summary>
        /// FeScript初期化クラスインスタンス
        /// </summary>
        public static T Instance {
            get {
                if (instance == null) {
                    lock (syncObj) {
                        if (instance == null) {
                            instance = new T();
                        }
                    }
                }
                return instance;
            }
        }

        protected WaitStatus emptyWaitStatus = new WaitStatus();

        // 初期化コンストラクタ
        protected FeScriptCommandTable() {
            // This runs before any derived constructor body, so an override of _Initialize sees
            // only the derived type's field initializers.
            _Initialize();
        }

        protected virtual void _Initialize() {

        }
        public virtual bool TryGetCommand( string command ) {
            commandDelegate = null;
            // On a miss TryGetValue sets commandDelegate to null, so a following PlayCommand
            // returns emptyWaitStatus instead of running an earlier command.
            return FeScriptCommands.TryGetValue(command, out commandDelegate);
        }
        public virtual WaitStatus PlayCommand(FeScriptPlayer fesCommand, string[] param) {
            if (commandDelegate == null) {
                // The same emptyWaitStatus instance is returned on every miss.
                return this.emptyWaitStatus;
            }
            CommandParam cp = new CommandParam(param);
            return this.commandDelegate(fesCommand, null, cp);
        }
        public virtual WaitStatus PlayCommand(FeScriptPlayer fesCommand, List<FeScriptObject> objects, string[] param) {
            if (commandDelegate == null) {
                return this.emptyWaitStatus;
            }
            CommandParam cp = new CommandParam(param);
            return this.commandDelegate(fesCommand, objects, cp);
        }
    }
}
