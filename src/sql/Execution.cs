using System;

using tattva2.logging;

namespace tattva2.sql
{
    /// <summary>
    /// Runs a set of statements in a try catch try block in a common 
    /// fashion. Handles connection release in a consistent manner.
    /// </summary>
    [Serializable()]
    public abstract class Execution
    {
        /// <summary>
        /// Implements error logging for all methods in this class.
        /// </summary>
        protected static iLogger sLogger = 
            LogFactory.mLogFactory.NewLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName );

        /// <summary>
        /// Call the delegate for the execution.
        /// </summary>
        protected abstract void CallDelegate( iExecutor exe );

        /// <summary>
        /// Will get the executors as needed.
        /// </summary>
        private iGetExe mGetExe = null;

        /// <summary>
        /// State of the execution
        /// </summary>
        private ExecutionState mState = ExecutionState.Init;

        /// <summary>
        /// Callback passed into this execution.
        /// </summary>
        private iExecutionCallback mCallback;

        /// <summary>
        /// Initialize the execution class.
        /// </summary>
        /// <param name="pGetExe">Will get the executors as needed.</param>
        protected Execution( iGetExe pGetExe )
        {
            mGetExe = pGetExe;
        }

        /// <summary>
        /// State of the execution
        /// </summary>
        public ExecutionState State
        {
            get
            {
                return mState;
            }
            set
            {
                mState = value;
            }
        }

        /// <summary>
        /// Callback passed into this execution.
        /// </summary>
        public iExecutionCallback Callback
        {
            get
            {
                return mCallback;
            }
            set
            {
                mCallback = value;
            }
        }

        /// <summary>
        /// Perform the set of actions.
        /// </summary>
        public void Execute()
        {
            // Steps run in a fixed order: the Before callback, the delegate, the commit, then the
            // Success state. The After callback always runs in the finally block, while the
            // executor is still inside the using block and not yet disposed.
            iExecutor exe = null;

            try
            {
                using ( exe = mGetExe.GetExe() )
                {
                    try
                    {
                        if ( mCallback != null )
                        {
                            mCallback.Before( exe, this );                            
                        }

                        CallDelegate( exe );

                        // Don't blow up here, if ok, but the commit fails because it is already committed or rolledback.
                        try
                        {
                            // A failed commit is only logged as a warning, so State still becomes
                            // Success. This covers a delegate that already committed or rolled
                            // back on its own.
                            exe.Commit();
                        }
                        catch ( Exception e )
                        {
                            sLogger.Warn( "Error Committing", e );
                        }

                        this.mState = ExecutionState.Success;
                    }
                    catch ( SqlException e )
                    {
                        // State is set to Fail before the rollback so that the After callback in
                        // the finally block sees the failure.
                        mState = ExecutionState.Fail;
                        sLogger.Error( "Database Error", e );

                        exe.Rollback();

                        throw;
                    }
                    catch ( Exception e ) // on a general exception we are still going to do an sql exception.
                    {
                        mState = ExecutionState.Fail;
                        // Non-SQL exceptions are also rolled back, and the command text is logged
                        // with them, before being passed to ThrowSqlExceptionIf.
                        sLogger.Error( "Unknown Database Error: " + exe.Cmd.CommandText, e );

                        exe.Rollback();

                        exe.ThrowSqlExceptionIf( e );
                    }
                    finally
                    {
                        if ( mCallback != null )
                        {
                            mCallback.After( exe, this );
                        }
                    }
                }
            }
            catch ( SqlException e )
            {
                // Reached when GetExe fails, and also when the inner block rethrows an
                // SqlException, which is then logged here a second time.
                sLogger.Error( "Error Getting Executor", e );
                throw;
            }
            catch ( Exception e )
            {
                sLogger.Error( "Unknonwn Error", e );
                // exe is still null when GetExe itself failed.
                if ( exe == null )
                {
                    throw new SqlException( SqlErrorCode.Database, e.Message, e );
                }
                exe.ThrowSqlExceptionIf( e );
            }
        } // Execute.
    }

    /// <summary>
    /// Runs a delegate that takes a parameter and returns a value. ReturnValue keeps default(R)
    /// unless the delegate returns normally.
    /// </summary>
    [Serializable()]
    public class ReturnExecutionParam<R, P> : Execution
    {
        /// <summary>
        /// For holding return value
        /// </summary>
        public R ReturnValue = default(R);

        /// <summary>
        /// Parameter used in delegate.
        /// </summary>
        public P Parameter = default(P);

        /// <summary>
        /// Delegate to call.
        /// </summary>
        public ReturnExeDlgParam<R, P> Delegate = null;

        public ReturnExecutionParam( P pParam, ReturnExeDlgParam<R, P> pDlg, iGetExe pGetExe )
            : base( pGetExe )
        {
            Parameter = pParam;
            Delegate = pDlg;
        }

        protected override void CallDelegate( iExecutor exe )
        {
            ReturnValue = Delegate( exe, Parameter );
        }
    }

    /// <summary>
    /// Runs a delegate that takes a parameter and returns nothing.
    /// </summary>
    [Serializable()]
    public class VoidExecutionParam<P> : Execution
    {
        /// <summary>
        /// Parameter used in delegate.
        /// </summary>
        public P Parameter = default( P );

        /// <summary>
        /// Delegate to call.
        /// </summary>
        public VoidExeDlgParam<P> Delegate = null;

        public VoidExecutionParam( P pParam, VoidExeDlgParam<P> pDlg, iGetExe pGetExe )
            : base( pGetExe )
        {
            Parameter = pParam;
            Delegate = pDlg;
        }

        protected override void CallDelegate( iExecutor exe )
        {
            Delegate( exe, Parameter );
        }
    }

    /// <summary>
    /// Runs a delegate with no parameter. ReturnValue keeps default(R) unless the delegate returns
    /// normally.
    /// </summary>
    [Serializable()]
    public class ReturnExecutionVoid<R> : Execution
    {
        /// <summary>
        /// For holding return value
        /// </summary>
        public R ReturnValue = default(R);

        /// <summary>
        /// Delegate to call.
        /// </summary>
        public ReturnExeDlgVoid<R> Delegate = null;

        public ReturnExecutionVoid( ReturnExeDlgVoid<R> pDlg, iGetExe pGetExe )
            : base( pGetExe )
        {
            Delegate = pDlg;
        }

        protected override void CallDelegate( iExecutor exe )
        {
            ReturnValue = Delegate( exe );
        }
    }   
}
