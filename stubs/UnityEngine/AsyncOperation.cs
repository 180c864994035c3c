// Unity stand-in: AsyncOperation and the asset requests. The stand-in's asset requests finish at
// once; a handler added to a finished operation is called at once, as Unity does.
using System;

namespace UnityEngine
{
    public class AsyncOperation
    {
        Action<AsyncOperation> _completed;

        internal bool isDone { get; private set; }

        public event Action<AsyncOperation> completed {
            add {
                if (isDone) {
                    value(this);
                } else {
                    _completed += value;
                }
            }
            remove { _completed -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            Action<AsyncOperation> handlers = _completed;
            _completed = null;
            handlers?.Invoke(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
