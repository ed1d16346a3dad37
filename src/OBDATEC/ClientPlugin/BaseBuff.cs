using System.Collections.Generic;
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// A buff part that can hold other parts: each call runs on the parts in the order they were
    /// added.
    /// </summary>
    public abstract class BaseBuff : IBuffBase
    {
        private List<IBuffBase> _components = new List<IBuffBase>();

        public void AddComponent(IBuffBase component)
        {
            _components.Add(component);
        }

        public virtual void Affect()
        {
            for (int i = 0; i < _components.Count; i++)
                _components[i].Affect();
        }

        public virtual void RemoveAffect()
        {
            for (int i = 0; i < _components.Count; i++)
                _components[i].RemoveAffect();
        }

        public virtual void IntervalAffect()
        {
            for (int i = 0; i < _components.Count; i++)
                _components[i].IntervalAffect();
        }

        /// <summary>
        /// The first part that knows how to handle the state answers; 0 when none does.
        /// </summary>
        public virtual int BuffProcessType(CheckBuffType type)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                int result = _components[i].BuffProcessType(type);
                if (result != 0)
                    return result;
            }
            return 0;
        }

        public virtual void Update(float deltaTime)
        {
            for (int i = 0; i < _components.Count; i++)
                _components[i].Update(deltaTime);
        }

        public IBuffBase GetInfo<T>() where T : IBuffBase
        {
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i] is T)
                    return _components[i];
            }
            return null;
        }
    }
}
