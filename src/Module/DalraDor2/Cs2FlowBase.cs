/*
 * Base class for one step on the Cs2FlowManager flow stack. It caches the manager, the scene task,
 * and the player and data reached through that task; subclasses override Exec, which is called
 * with the frame delta, and Dispose.
 */
namespace DalraDor.Module.DalraDor2 {
    // フロー共通
    public class Cs2FlowBase {
        protected Cs2FlowManager  flowManager;
        protected TaskCs2Scene    cs2Task;
        protected Cs2Player       cs2Player;
        protected Cs2Data         cs2Data;

        public Cs2FlowManager.Flow Flow { get; protected set; }

        public Cs2FlowBase(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) {
            flowManager = manager;
            Flow        = flow;
            cs2Task     = task;
            cs2Player   = task.GetPlayer();
            cs2Data     = cs2Player.GetCs2Data();
        }

        // タスクの差し替え
        public void ChangeTask(TaskCs2Scene task) {
            // The player and data are re-read from the new task because subclasses use these
            // cached fields, not the task.
            cs2Task   = task;
            cs2Player = task.GetPlayer();
            cs2Data   = cs2Player.GetCs2Data();
        }

        public virtual void Exec(float deltaTime) {
        }

        public virtual void Dispose() {
        }
    }
}
