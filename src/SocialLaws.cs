/*
 * Parses social laws from a text file into the static _socialRules list and picks a random order
 * from a law's distribution. Each line beginning with + holds conditions, each a tile state and a
 * position, then a > and orders with percentages that must total 100. readSocialLaw resets the
 * static lists and passes each such line to processSocialLawLine, which splits it and parses both
 * parts; a line that fails is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SocialLaws
{
    /// <summary>
    /// Static, so every SocialLaws instance shares one list; readSocialLaw replaces it with a new
    /// one before reading.
    /// </summary>
    public static List<SocialLaw> _socialRules = new List<SocialLaw>();

    public static List<SocialLawStat> _socialRulesStat = new List<SocialLawStat>();

    /// <summary>
    /// Returns true once the file is read even if some lines were rejected; only an I/O or argument
    /// error gives false. Logged line numbers count from 1 and include blank and skipped lines.
    /// </summary>
    public bool readSocialLaw(string filePath)
    {
        try
        {
            _socialRules = new List<SocialLaw>();
          
            _socialRulesStat = new List<SocialLawStat>();
            
            using (StreamReader reader = new StreamReader(filePath))
            {
                string line;
                int lineNumber = 1;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line != "" && line[0] == '+')
                    {
                        if (!processSocialLawLine (line))
                        {
                            Debug.Log(String.Format("Wrong format of Social rule on line {0}", lineNumber));
                        }
                    }
                    lineNumber++;
                }
            }
            return true;
        }
        catch (IOException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return false;
        }
        catch (System.ArgumentException e)
        {
            Debug.Log("The file could not be read:");
            Debug.Log(e.Message);
            return false;
        }
    }

    private bool processSocialLawLine(string line)
    {
        List<SocialLaw.Rule> rules = new List<SocialLaw.Rule>();
        List<SocialLaw.OrderProb> orders = new List<SocialLaw.OrderProb>();
        int splitIndex = line.IndexOf('>');
        if (splitIndex == -1) { return false; }
        // The non-short-circuit & runs both parsers, and the law is added only when both succeed.
        if (!(processRulesLinePart(line.Substring(0, splitIndex + 1), ref rules) &
            processOrdersLinePart(line.Substring(splitIndex), ref orders)))
        {
            return false;
        }
        _socialRules.Add(new SocialLaw(rules, orders));
        return true;
    }

    /// <summary>
    /// Each ( must be followed by a state letter and a position from 1 to 24, as in (A5); a missing
    /// number reads as 0 and fails.
    /// </summary>
    private bool processRulesLinePart(string line, ref List<SocialLaw.Rule> rules)
    {
        int index = 0;
        while (line != null && line.IndexOf('(') != -1)
        {
            index = line.IndexOf('(');
            index++;
            SocialLaw.State? state = processRule(line[index]);
            if (!state.HasValue)
            {
                return false;
            }

            index++;
            int position = processNumber(line, ref index);
            if (position == 0 || position > 24) { return false; }
            rules.Add(new SocialLaw.Rule(state.Value, position));
            line = line.Substring(index);
        }
        return true;
    }

    /// <summary>
    /// Each ( is followed by an order letter and a whole percentage from 0 to 100, stored as a
    /// fraction: (F70)(S30) gives 0.7 and 0.3 and passes, while any other total, including no
    /// orders at all, fails.
    /// </summary>
    private bool processOrdersLinePart(string line, ref List<SocialLaw.OrderProb> orders)
    {
        int index = 0;
        int checksum = 0;
        while (line != null && line.IndexOf('(') != -1)
        {
            index = line.IndexOf('(');
            index++;
            SocialLaw.Order? order = processOrder(line[index]);
            if (!order.HasValue)
            {
                return false;
            }

            index++;
            int probability = processNumber(line, ref index);
            if (probability < 0 || probability > 100) { return false; }
            checksum += probability;
            orders.Add(new SocialLaw.OrderProb(order.Value, (double)probability / 100.0f));
            line = line.Substring(index);
        }
        return (checksum == 100);
    }

    private SocialLaw.State? processRule(char rule)
    {
        switch (rule)
        {
            case 'A':
                return SocialLaw.State.Agent;
            case 'O':
                return SocialLaw.State.Obstacle;
            case 'N':
                return SocialLaw.State.NotAgent;
            case 'P':
                return SocialLaw.State.Passable;
            default:
                return null;
        }
    }

    /// <summary>
    /// Accumulates consecutive digit characters from index and leaves index on the first non-digit;
    /// digits 4 and 2 give 4, then 4 × 10 + 2 = 42, and no digits give 0.
    /// </summary>
    private int processNumber(string line, ref int index)
    {
        int result = 0;
        while (char.IsNumber(line[index]))
        {
            char c = line[index];
            int digit = c - '0';
            result = result * 10 + digit;
            index++;
        }
        return result;
    }

    private SocialLaw.Order? processOrder(char order)
    {
        switch (order)
        {
            case 'S':
                return SocialLaw.Order.Stay;
            case 'F':
                return SocialLaw.Order.Forward;
            case 'B':
                return SocialLaw.Order.Back;
            case 'R':
                return SocialLaw.Order.Right;
            case 'L':
                return SocialLaw.Order.Left;
            default:
                return null;
        }
    }

    /// <summary>
    /// Pairs a law's list of conditions with a probability distribution over the orders it can
    /// give.
    /// </summary>
    public class SocialLaw
    {
        public List<Rule> rules = new List<Rule>();
        public List<OrderProb> ordersDistribution = new List<OrderProb>();
        /// <summary>
        /// All laws draw from one generator, so laws made in the same moment don't share a seed.
        /// </summary>
        private static System.Random random = new System.Random();

        public SocialLaw(List<Rule> rules, List<OrderProb> ordersDistribution)
        {
            this.rules = rules;
            this.ordersDistribution = ordersDistribution;
        }

        /// <summary>
        /// Tile states a condition can name, parsed from the letters A, O, N and P.
        /// </summary>
        public enum State
        {
            Agent = 0,
            Obstacle = 1,
            NotAgent = 2,
            Passable = 3
        }

        /// <summary>
        /// Orders a law can give, parsed from the letters S, F, B, L and R.
        /// </summary>
        public enum Order
        {
            Stay = 0,
            Forward = 1,
            Back = 2, 
            Left = 3, 
            Right = 4
        }

        public class OrderProb
        {
            public Order order;
            public double prob;

            public OrderProb(Order order, double prob)
            {
                this.order = order;
                this.prob = prob;
            }
        }

        public class Rule
        {
            public State state;
            public int position;
            public Rule(State state, int position)
            {
                this.state = state;
                this.position = position;
            }
        }
        /// <summary>
        /// Draws a uniform value in [0, 1) and walks the cumulative probabilities until they reach
        /// it; with 0.7 and 0.3, a draw of 0.85 passes 0.7 and stops at 1.0, giving the second
        /// order. A list from the parser is never empty, since its percentages total 100.
        /// </summary>
        public Order getOrder()
        {
            double rand = random.NextDouble();
            double cumSum = ordersDistribution[0].prob;
            int index = 0;
            while (rand > cumSum)
            {
                index++;
                cumSum += ordersDistribution[index].prob;
            }
            return ordersDistribution[index].order;
        }
    }

    /// <summary>
    /// Holds an index, a time and a tile, all set once by the constructor.
    /// </summary>
    public class SocialLawStat
    {
        public int index;
        public int time;
        public PassableTileNode place;

        public SocialLawStat(int index, int time, PassableTileNode place)
        {
            this.index = index;
            this.time = time;
            this.place = place;
        }
    }
}
