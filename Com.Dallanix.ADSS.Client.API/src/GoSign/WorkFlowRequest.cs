/*
 * Holds a workflow request's type, method and parameter table as plain settable fields; each
 * getter returns exactly what its setter last stored, or null if never set.
 */
using System.Collections;


namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class WorkFlowRequest
    {
        private string m_strType;

        private string m_strMethod;

        private Hashtable m_paramsProps;

        public WorkFlowRequest()
        {

        }
        public void SetType(string a_strType)
        {
            m_strType = a_strType;
        }
        public void SetMethod(string a_strMethod)
        {
            m_strMethod = a_strMethod;
        }
        /// <summary>
        /// Stores the caller's Hashtable reference, so later changes to that table show through
        /// GetParameters.
        /// </summary>
        public void SetParameters(Hashtable a_paramsProps)
        {
            m_paramsProps = a_paramsProps;
        }


        /// <summary>
        /// Hides object.GetType(); through a WorkFlowRequest reference this returns the stored
        /// string, but through an object reference it still returns the runtime Type.
        /// </summary>
        public string GetType()
        {
            return m_strType;
        }
        public string GetMethod()
        {
            return m_strMethod;
        }
        public Hashtable GetParameters()
        {
            return m_paramsProps;
        }

    }
}
