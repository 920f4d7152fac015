/*
 * Builds behaviour trees from a JSON document and registers each one by name in the BehaviourTree
 * provider. Parse walks the "behaviours" array, and ParseBehaviour builds each tree from "root",
 * then attaches the declared variables and the "knowledge" object to the root. ParseNode picks a
 * node kind from each object's keys, and the composite parsers call it back for their children, so
 * trees are built depth-first. Filter nodes read their child from the same object that carries the
 * jobName or teamName key.
 */
using System.Collections.Generic;

using Fentanor.Utils;
using Fentanor.Debug;
using Fentanor.Enum;
using Fentanor.Collections;

using Fentanor.Type;
using Fentanor.AI.Core;

using Fentanor.AI.Core.Msa.Module;

namespace Fentanor.Parser
{
	public class BehaviourParser
	{
		#region Implementation
		/// <summary>
		/// These are the keys read from the JSON; the variable group keys, "parameters",
		/// "nodeKnowledge" and "name" are written inline.
		/// </summary>
		private static readonly string BEHAVIOURS 	= "behaviours" 	;
		private static readonly string VARIABLES  	= "var"			;
		private static readonly string ENTRY      	= "entry"       ;
		private static readonly string SEQUENCE   	= "sequence"    ;
		private static readonly string KNOWLEDGE  	= "knowledge"   ;
		private static readonly string SELECT		= "select"      ;   
		private static readonly string ACTION    	= "action"		;
		private static readonly string ROOT     	= "root"		;	
		private static readonly string TEAM_FILTER  = "teamFilter"	;
		private static readonly string JOB_FILTER   = "jobFilter"	;
		private static readonly string RANDOM		= "random"		;
		private static readonly string WAIT			= "wait"		;
		private static readonly string JOBNAME		= "jobName"		;
		private static readonly string SEARCH		= "searchAgent"	;
		private static readonly string TEAMNAME		= "teamName"	;
		private static readonly string CONTROL 		= "control"		;
		
		/// <summary>
		/// Each entry of the behaviours array becomes one registered tree, in array order.
		/// </summary>
		public static void Parse( string jsonBehaviour )
		{
			Json.Parser.JSON serializedBehaviours = new Json.Parser.JSON();
			serializedBehaviours.serialized = jsonBehaviour;
			
			Json.Parser.JSON[] behaviours = serializedBehaviours.ToArray< Json.Parser.JSON >( BEHAVIOURS );
			for(int i = 0; i < behaviours.Length; ++i)
			{
				ParseBehaviour( behaviours[i] );
			}
		}
		
		private static void ParseBehaviour( Json.Parser.JSON serializedBehaviour )
		{
			BehaviourTree behaviour = new BehaviourTree();
			
			Json.Parser.JSON serializedRoot = serializedBehaviour.ToJSON( ROOT ); 
			Json.Parser.JSON knowledge 		= serializedBehaviour.ToJSON( KNOWLEDGE		);
			Json.Parser.JSON variables 		= serializedBehaviour.ToJSON( VARIABLES 	);
			
			// The root is built first because the variables and knowledge are attached to it.
			behaviour.root = ParseNode( serializedRoot );
			
			// Each variable group is optional and becomes an empty list when its key is absent.
			List< string > entryVariables 			= variables.fields.ContainsKey( ENTRY ) 		? new List<string>( variables.ToArray< string >( ENTRY ) ) 		: new List< string >();
			List< string > behaviourVariables 		= variables.fields.ContainsKey( "behaviour" ) 	? new List<string>( variables.ToArray< string >( "behaviour" ) ) 	: new List< string >();
			List< string > blackboardVariables 		= variables.fields.ContainsKey( "blackboard" ) 	? new List<string>( variables.ToArray< string >( "blackboard" ) ) 	: new List< string >();
			List< string > globalVariables 			= variables.fields.ContainsKey( "global" ) 		? new List<string>( variables.ToArray< string >( "global" ) ) 		: new List< string >();
			
			// variableList and variableSource are parallel, so position n of one describes
			// position n of the other. The order is entry, behaviour, blackboard, global; for
			// example, entry [a] and blackboard [b] give names [a, b], sources [BEHAVIOUR,
			// BLACKBOARD] and entries [a].
			List< string > variableList				= new List< string >();
			List< DataSourceEnum > variableSource 	= new List< DataSourceEnum >();
			List< string > entryList				= new List< string >();
			
			// Entry variables are listed twice: in entryList and as behaviour-sourced variables.
			for(int i = 0; i < entryVariables.Count; ++i)
			{
				entryList.Add( entryVariables[i] );
				variableList.Add( entryVariables[i] );
				variableSource.Add( DataSourceEnum.BEHAVIOUR );
			}
			
			for(int i = 0; i < behaviourVariables.Count; ++i)
			{
				variableList.Add( behaviourVariables[i] );
				variableSource.Add( DataSourceEnum.BEHAVIOUR );
			}
			
			for(int i = 0; i < blackboardVariables.Count; ++i)
			{
				variableList.Add( blackboardVariables[i] );
				variableSource.Add( DataSourceEnum.BLACKBOARD );
			}
			
			for(int i = 0; i < globalVariables.Count; ++i)
			{
				variableList.Add( globalVariables[i] );
				variableSource.Add( DataSourceEnum.GLOBAL );
			}
			
			behaviour.root.SetVariablesList( entryList, variableList, variableSource );
			behaviour.root.GetShareDatabase()._rawData = knowledge;
			
			// The registration key is the behaviour's "name" field, and the tree is registered
			// only after its variables and knowledge are attached.
			Collections.Provider< BehaviourTree >.instance.Register( serializedBehaviour.ToString("name"), behaviour );
		}
		
		private static AbstractBehaviourNode ParseNode( Json.Parser.JSON serializedNode )
		{
			AbstractBehaviourNode node = null;
			
			// The first matching key wins in this fixed order, so an object holding both sequence
			// and action becomes a sequence; an object with none of these keys yields null.
			if( serializedNode.fields.ContainsKey( SEQUENCE ) )
				node = ParseSequenceNode( serializedNode );
			else if( serializedNode.fields.ContainsKey( SELECT ) )
				node = ParseSelectNode( serializedNode );
			else if( serializedNode.fields.ContainsKey( ACTION ) )
				node = ParseActionNode( serializedNode );
			else if( serializedNode.fields.ContainsKey( RANDOM ) )
				node = ParseRandomNode( serializedNode );
			else if( serializedNode.fields.ContainsKey( WAIT ) )
				node = ParseWaitNode( serializedNode );
			else if( serializedNode.fields.ContainsKey( JOB_FILTER ) )
				node = ParseJobName( serializedNode );
			else if( serializedNode.fields.ContainsKey( TEAM_FILTER ) )
				node = ParseTeamName( serializedNode );
			else if( serializedNode.fields.ContainsKey( SEARCH ) )
				node = ParseSearch( serializedNode );
			else if( serializedNode.fields.ContainsKey( CONTROL ) )
				node = ParseControl( serializedNode );
				
			return node;
		}
		
		private static AbstractBehaviourNode ParseControl( Json.Parser.JSON serializedNode )
		{
			// Only the value "break" is recognised; any other control value yields null.
			if( serializedNode.ToString( CONTROL ) == "break" )
				return new BreackActionNode();
			
			return null;
		}
		
		private static SequenceBehaviourNode ParseSequenceNode( Json.Parser.JSON serializedNode )
		{
			SequenceBehaviourNode seqNode = new SequenceBehaviourNode();
			
			Json.Parser.JSON[] array = serializedNode.ToArray< Json.Parser.JSON >( SEQUENCE );
			
			// Children are parsed and added in array order.
			for(int i = 0; i < array.Length; ++i)
				seqNode.AddChild( ParseNode( array[i] ) );
			
			return seqNode;
		}
		
		private static SelectorBehaviourNode ParseSelectNode( Json.Parser.JSON serializedNode )
		{
			SelectorBehaviourNode selectNode = new SelectorBehaviourNode();
			
			Json.Parser.JSON[] array = serializedNode.ToArray< Json.Parser.JSON >( SELECT );
			
			for(int i = 0; i < array.Length;++i)
				selectNode.AddChild( ParseNode( array[i] ) );
				
			return selectNode;
		}
		
		private static ActionBehaviourNode ParseActionNode( Json.Parser.JSON serializedNode )
		{	
			string actionStr = serializedNode.ToString( ACTION );
			// parameters and nodeKnowledge are optional and passed as null when absent.
			List< string > parameters = serializedNode.fields.ContainsKey( "parameters" ) ? new List< string >( serializedNode.ToArray< string >( "parameters" ) ) : null;
			Json.Parser.JSON nodeKnowledge = serializedNode.fields.ContainsKey( "nodeKnowledge" ) ? serializedNode.ToJSON( "nodeKnowledge" ) : null;
			
			// A registered action name yields a Clone of the registered node, which then receives
			// the parameters. An unknown name becomes a WaitDataActionNode carrying the name,
			// parameters and knowledge.
			if( Collections.Provider< ActionBehaviourNode >.instance.Contains( actionStr ) )
			{	
				ActionBehaviourNode actNode = Collections.Provider< ActionBehaviourNode >.instance.Get( actionStr ).Clone();				
				actNode.SetParameters( parameters, nodeKnowledge );
				return actNode;
			}
			
			return new WaitDataActionNode( actionStr, parameters, nodeKnowledge );
		}
		
		private static RandomBehaviourNode ParseRandomNode( Json.Parser.JSON serializedNode )
		{
			RandomBehaviourNode randomNode = new RandomBehaviourNode();
			
			Json.Parser.JSON[] array = serializedNode.ToArray< Json.Parser.JSON >( RANDOM );
			
			for( int i = 0; i < array.Length; ++i )
				randomNode.AddChild( ParseNode( array[i] ) );
				
			return randomNode;
		}
		
		private static WaitActionNode ParseWaitNode( Json.Parser.JSON serializedNode )
		{
			return new WaitActionNode( serializedNode.ToFloat( WAIT ) );
		}
		
		private static JobBehaviourNode ParseJobName( Json.Parser.JSON serializedNode )
		{
			JobBehaviourNode jobNode = new JobBehaviourNode();
			
			Json.Parser.JSON[] array = serializedNode.ToArray< Json.Parser.JSON >( JOB_FILTER );
			
			// Entries without a jobName are skipped, and numSkipped keeps the bound index equal to the
			// child's position; e.g. entries [named, unnamed, named] bind indexes 0 and 1.
			int numSkipped = 0;
			// Each entry is a full node object: ParseNode dispatches on its other keys, and
			// jobName only labels it.
			for(int i = 0; i < array.Length;++i)
			{
				if( array[i].fields.ContainsKey( JOBNAME ) )
				{
					string jobName = array[i].ToString( JOBNAME );
					
					jobNode.AddChild( ParseNode( array[i] ) );
					jobNode.BindJobToBehaviorIndex( jobName, i-numSkipped );
				}
				else
					++numSkipped;
			}
			
			return jobNode;
		}
		
		private static SearchAgentNode ParseSearch( Json.Parser.JSON serializedNode )
		{
			SearchAgentNode searchAgent = new SearchAgentNode();
			
			// The parameters key is required here, and only its first element is passed to
			// ResearchByTag.
			List< string > arguments = new List<string>( serializedNode.ToArray< string >( "parameters" ) );
			
			searchAgent.ResearchByTag( serializedNode.ToString( SEARCH ), arguments[0] );
			
			return searchAgent;
		}
		
		private static TeamBehaviourNode ParseTeamName( Json.Parser.JSON serializedNode )
		{
			TeamBehaviourNode teamNode = new TeamBehaviourNode();
			
			Json.Parser.JSON[] array = serializedNode.ToArray< Json.Parser.JSON >( TEAM_FILTER );
			
			// Uses the same skipping and index binding as ParseJobName, keyed by teamName.
			int numSkipped = 0;
			for(int i = 0; i < array.Length;++i)
			{
				if( array[i].fields.ContainsKey( TEAMNAME ) )
				{
					string teamName = array[i].ToString( TEAMNAME );
					
					teamNode.AddChild( ParseNode( array[i] ) );
					teamNode.BindTeamToBehaviorIndex( teamName, i-numSkipped );
				}
				else
					++numSkipped;
			}
			
			return teamNode;
		}
		#endregion Implementation
	}
}
