/*
 * Base for services held by a context, with a pause flag, an update mode and an optional id. Pause
 * and Resume set the running flag and then call the overridable Paused or Resumed hooks;
 * StartAsSingleton runs Start only on its first call.
 */
using Ownion.Context;

namespace Ownion.Service
{
	public abstract class AbstractService : AbstractContextAccessor
	{
        /// <summary>
        /// サービスがコンテキストに登録された時に呼ばれる関数、通常はコンストラクタでは
        /// models等を取得せず、この関数を使用してコンテキストからモデルなどを拾うこと
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// 現在のコンテキスト
        /// </summary>
        public AbstractContext context
        {
            get
            {
                // Read on every access, so it follows whichever context is current rather than a
                // stored one.
                return ContextHandler.GetInstance().CurrentContext;
            }
        }

        /// <summary>
        /// サービスがポーズ状態でない、場合はTRUE
        /// </summary>
        public bool running { get { return _running; } }
        bool _running = true;
        /// <summary>
        /// Starts as FRAME_UPDATE until ChangeUpdateMode sets another value.
        /// </summary>
        AbstractService.ServiceUpdateMode _updateMode = ServiceUpdateMode.FRAME_UPDATE;
        bool _initialized = false;
        /// <summary>
        /// サービスのID、未設定の場合は-1
        /// </summary>
        public int serviceId { get { return _serviceId; } }
        /// <summary>
        /// Stays -1 until set from within the assembly; GetServiceById in the mediator compares
        /// against it.
        /// </summary>
        internal int _serviceId = -1;

        /// <summary>
        /// サービスの更新モード
        /// </summary>
        public AbstractService.ServiceUpdateMode updateMode { get { return _updateMode; } }




        /// <summary>
        /// 一回ないしは、サービスが有効である場合はフレームごとに呼ばれる
        /// </summary>
        public abstract void Update();
        internal void StartAsSingleton()
        {
            // The flag is set after Start returns, so a repeat call skips Start; if Start throws,
            // the flag stays false.
            if (!_initialized)
                Start();
            _initialized = true;
        }
        /// <summary>
        /// サービスの更新モード
        /// </summary>
        public enum ServiceUpdateMode
        {
            MONITORING,
            FRAME_UPDATE
        }
        /// <summary>
        /// オーバーライド可能な破棄処理
        /// </summary>
        public virtual void Destroy()
        {
		}

		public abstract void Stop();

        /// <summary>
        /// サービスの更新モードを変更する
        /// </summary>
        public void ChangeUpdateMode(ServiceUpdateMode mode)
        {
            _updateMode = mode;
        }
        /// <summary>
        /// サービスを一時停止する
        /// </summary>
        public void Pause()
        {
            _running = false;
            Paused();
        }

        /// <summary>
        /// サービスの再生
        /// </summary>
        public void Resume()
        {
            _running = true;
            Resumed();
        }
        /// <summary>
        /// サービスがポーズされたときにコールされる 
        /// </summary>
        public virtual void Paused()
        {
        }

        /// <summary>
        /// サービスが再開された時にコールされる
        /// </summary>
        public virtual void Resumed()
        {
        }
    }
}
