/*
 * Reports whether a document already holds parameters from the Braledor shared parameter file. It
 * temporarily points the application at that file and, for each group, checks that group's last
 * definition against the document in its own transaction, with the caller's handler attached to
 * failures. Errors are logged, not thrown.
 */
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using System;
using System.Linq;

namespace SyvoVex.Services
{
    public class ParameterProviderService : SyvoVex.Services.Abstract.IParameterProviderService
    {
        public bool CheckZenvatroParameterExists(IDocument document, PreprocessorHandler handler)
        {
            bool doesParameterExist = false;
            IApplication application = document.Application;
            //store shared parameters path
            string old = document.Application.SharedParametersFilename;
            try
            {
                application.SharedParametersFilename = Constants.BraledorParametersConfig;
                foreach (IDefinitionGroup definitionsGroup in application.OpenSharedParameterFile().Groups)
                {

                    using (ITransaction t = document.GetTransaction("Add Braledor Parameters"))
                    {
                        try
                        {
                            t.StartRollBackAllFailures();
                            t.FailureOccured += handler;
                            t.Start();

                            // Only each group's last definition is tested; Last() throws on an
                            // empty group, which rolls back that group's transaction alone.
                            IDefinition lastDefinition = definitionsGroup.Definitions.Last();

                            try
                            {
                                if (document.ContainsDefinition(lastDefinition))
                                {
                                    // Never reset, so one matching group makes the result true.
                                    doesParameterExist = true;
                                }
                            }
                            catch (Exception e)
                            {
                                LoggerService.LogException(e);
                            }

                            t.Commit();
                        }
                        catch
                        {
                            t.RollBack();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerService.LogException(e);
            }
            finally
            {
                // Runs even if opening the file fails.
                application.SharedParametersFilename = old;
            }


            return doesParameterExist;
        }
    }
}
